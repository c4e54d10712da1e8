/*
 * Stands in as a data source that supplies no text. Prepare only keeps the ticker data, Start does
 * nothing, and every item request returns an empty string, so a ticker using it shows blank text.
 */
using MibeFen.Config;
using IxriTo.XmlTypes;
using System.Collections;
using System.Windows.Threading;

namespace CalraRa.Ticker
{
    class EmptyTicker : TickerDataInterface
    {
        private TickerData tickerData;
        private int nextItem;
        private ArrayList textList = new ArrayList();

        public void Prepare(TickerData tickerData)
        {
            this.tickerData = tickerData;
        }

        public void Start()
        {
        }

        public void Stop()
        {
            textList.Clear();
        }

        /// <summary>
        /// No method here adds to textList, so this returns zero and the marquee's FillText loop
        /// runs no times.
        /// </summary>
        public int Count()
        {
            return textList.Count;
        }

        public string GetItem(int index)
        {
            return "";
        }

        public bool HasItems()
        {
            return false;
        }

        public string GetNext()
        {
            return "";
        }
    }
}
