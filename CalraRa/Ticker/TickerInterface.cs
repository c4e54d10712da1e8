/*
 * Contract for a ticker display. It is initialised from TickerData, then started, refreshed,
 * restarted or stopped, and it exposes its UserControl, data, layout and active state.
 */
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;
using System.Windows.Controls;

namespace CalraRa.Ticker
{
    public interface TickerInterface
    {
        void Init(TickerData tickerData);
        void Refresh();
        void Start();

        void Restart();
        void Stop();
        UserControl GetUserControl();
        TickerData GetTickerData();
        TickerLayoutData GetTickerLayout();
        bool IsActive();
    }
}
