/*
 * Source of ticker text that is prepared from TickerData, started or stopped, and read by index or
 * in sequence.
 */
using IxriTo.XmlTypes;

namespace CalraRa.Ticker
{
    public interface TickerDataInterface
    {
        void Prepare(TickerData tickerData);

        void Start();

        void Stop();

        int Count();

        string GetItem(int index);

        string GetNext();

        bool HasItems();
    }
}
