using System;
using System.Media;
using System.Speech.Synthesis;

namespace CalraRa.Utils
{
    /// <summary>
    /// Reads item texts aloud, one at a time, and plays short sounds. Where no synthesizer or sound
    /// device can be used, nothing is heard and nothing is thrown.
    /// </summary>
    public class SpeechSynthesis
    {
        public static SpeechSynthesis Instance { get; } = new SpeechSynthesis();

        private SpeechSynthesizer synthesizer;
        private SoundPlayer soundPlayer;
        // The prompt last started and the guid of its item; null when none was.
        private volatile Prompt prompt;
        private string promptGuid;

        /// <summary>
        /// Reads the text for the item with that guid, cancelling any reading in progress. Rate runs
        /// from -10 to 10; volume is an offset from full volume, like the audio volume (0 = full).
        /// </summary>
        public void Speak(string text, string guid, int rate, string voice, int volume)
        {
            CancelSpeak();
            if (string.IsNullOrWhiteSpace(text))
                return;
            try
            {
                if (synthesizer == null)
                {
                    synthesizer = new SpeechSynthesizer();
                    synthesizer.SetOutputToDefaultAudioDevice();
                }
                // A voice not installed here leaves the one selected before.
                try { if (!string.IsNullOrEmpty(voice)) synthesizer.SelectVoice(voice); } catch (ArgumentException) { }
                synthesizer.Rate = Math.Max(-10, Math.Min(10, rate));
                synthesizer.Volume = Math.Max(0, Math.Min(100, 100 + volume));
                promptGuid = guid;
                prompt = synthesizer.SpeakAsync(text);
            }
            catch (Exception)
            {
                prompt = null;
            }
        }

        /// <summary>
        /// True when the item's text has been read to the end, or was never being read.
        /// </summary>
        public bool Completed(string guid)
        {
            Prompt current = prompt;
            return current == null || current.IsCompleted || promptGuid != guid;
        }

        public void CancelSpeak()
        {
            prompt = null;
            try
            {
                synthesizer?.SpeakAsyncCancelAll();
            }
            catch (Exception) { }
        }

        public void PlayWav(string file)
        {
            try
            {
                soundPlayer = new SoundPlayer(file);
                soundPlayer.Play();
            }
            catch (Exception) { }
        }
    }
}
