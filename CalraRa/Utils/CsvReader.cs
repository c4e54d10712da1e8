/*
 * Returns the third field of the first semicolon-separated line whose first two fields, read as
 * numbers, equal today's day and month, or an empty string when no line matches. Lines with fewer
 * than three fields are skipped, and any text after a further semicolon is dropped. The file is
 * read line by line and closed on return.
 */
using MibeFen.Utils;
using System;

namespace CalraRa.Utils
{
    public static class CsvReader
    {
        public static string GetTextForToday(string fileName)
        {
            using (System.IO.StreamReader file = new System.IO.StreamReader(fileName))
            {
                while (!file.EndOfStream)
                {
                    string line = file.ReadLine();
                    string[] words = line.Split(';');

                    if (words.Length > 2)
                    {
                        string day = words[0];
                        string month = words[1];
                        string text = words[2];

                        int dayNo = StringUtils.ToInt32(day, 0);
                        int monthNo = StringUtils.ToInt32(month, 0);

                        if (DateTime.Today.Day == dayNo && DateTime.Today.Month == monthNo)
                        {
                            return text;
                        }

                    }
                }
            }

            return "";
        }

    }
}
