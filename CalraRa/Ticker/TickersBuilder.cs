/*
 * Manages up to four ticker controls on one shared canvas, where slot i holds ticker number i + 1.
 * The constructor builds a control for each slot, chosen by its layout type, and adds it to the
 * canvas. Rebuild replaces any control whose class no longer matches its type. Resize refreshes
 * every ticker, shows or hides it, stacks visible ones at the top or bottom and records the space
 * they take. Start, Stop and Restart are passed on to active tickers, and the tickersStarted flag
 * lets Rebuild and Resize bring the running state back afterwards.
 */
using MibeFen.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using CalraRa.Layout;
using IxriTo.Enums;
using IxriTo.License;
using IxriTo.Utils;
using System.Windows;
using MibeFen.Utils;
using IxriTo.XmlTypes.Layout;

namespace CalraRa.Ticker

{
    class TickersBuilder

    {
        String DEBUG_MSG_NAME = "TickersBuilder ";
        public TickersBuilder(Canvas canvas)
        {
            this.canvas = canvas;
            LoadConfig();
        }

        public void Rebuild()
        {
            DebugUtil.WriteLine("TickerController Rebuild");
            // The started state is saved before Stop clears it, so tickers that were running are
            // started again after the swap.
            var tickerWasStarted = tickersStarted;

            if (tickerWasStarted)
            {
                Stop();
            }

            // The layout is read fresh for each slot, and a control is replaced only when its
            // class does not match the type. For example, a slot holding a ReplaceTickerUC whose
            // type is now TEXT is removed from the canvas and recreated as a MarqueeTickerUC.
            for (int i = 0; i < tickers.Count(); i++)
            {
                var tickerUC = this.tickers[i];
                var layoutNew = LayoutUtils.GetTickerLayoutData(i + 1);
                // if ticker type have been changed so another ticker uc is used
                if (!((layoutNew.TickerType == TickerType.TEXT && tickerUC is MarqueeTickerUC)
                    || (layoutNew.TickerType == TickerType.TEXT_DATE_TIME && tickerUC is DateTimeTickerUC)
                    || (layoutNew.TickerType == TickerType.TEXT_REPLACE && tickerUC is ReplaceTickerUC)))
                {
                    // remove ticker ui control from canvas
                    var usercontrol = this.tickers[i].GetUserControl();
                    if (usercontrol != null)
                    {
                        this.canvas.Children.Remove(usercontrol);
                    }

                    CreateTicker(i);
                }
            }


            if (tickerWasStarted)
            {
                Start();
            }
        }

        private void LoadConfig()
        {
            for (int i = 0; i < tickers.Count(); i++)
            {
                CreateTicker(i);
            }
        }

        private void CreateTicker(int i)
        {
            // Ticker numbers are 1-based, so slot i reads ticker i + 1. For a type not listed
            // below, the slot keeps its previous value, which is null on the first build. Each new
            // control is initialised and added to the canvas.
            DebugUtil.WriteLine("Creating ticker type " + i);

            var tickerData = ConfigManager.Instance.GetTickerData(i + 1);

            var layout = LayoutUtils.GetTickerLayoutData(tickerData.Number);
            switch (layout.TickerType)
            {
                case TickerType.TEXT:
                    this.tickers[i] = new MarqueeTickerUC();
                    this.tickers[i].Init(tickerData);
                    this.canvas.Children.Add(this.tickers[i].GetUserControl());
                    break;
                case TickerType.TEXT_REPLACE:
                    this.tickers[i] = new ReplaceTickerUC();
                    this.tickers[i].Init(tickerData);
                    this.canvas.Children.Add(this.tickers[i].GetUserControl());
                    break;
                case TickerType.TEXT_DATE_TIME:
                    this.tickers[i] = new DateTimeTickerUC();
                    this.tickers[i].Init(tickerData);
                    this.canvas.Children.Add(this.tickers[i].GetUserControl());
                    break;
                default:
                    break;
            }


        }

        public void Refresh(int index)
        {
            tickers[index].Refresh();
        }

        public void RefreshAll()
        {
            for (int i = 0; i < tickers.Count(); i++)
            {
                tickers[i].Refresh();
            }
        }

        public void Resize()
        {
            DebugUtil.WriteLine("TickerController Resize");

            // Outside full screen, top-docked tickers start at an offset of 19 instead of 0.
            topMargin = 0;
            if (!ConfigManager.Instance.GetFullScreen())
            {
                topMargin = 19;
            }

            bottomMargin = 0;

            for (int i = 0; i < tickers.Count(); i++)
            {
                // The ticker is refreshed first so that its Active flag, Height and placement come
                // from the current configuration.
                tickers[i].Refresh();

                LicensePlan licensePlan = ConfigManager.Instance.LicenseKeyData != null ? ConfigManager.Instance.LicenseKeyData.Plan : LicensePlan.BASIC;

                // A ticker is shown only when it is active in the layout and the licence plan
                // allows its 1-based number; with no licence data the BASIC plan is used.
                if (tickers[i].IsActive() && LicensePlanUtils.IsTickerAvaliable(licensePlan, (i + 1)))
                {
                    tickers[i].GetUserControl().Visibility = Visibility.Visible;
                    // Top tickers stack downward in slot order from topMargin, and bottom tickers
                    // stack upward from the canvas bottom. For example, on a canvas 1080 high,
                    // bottom tickers 40 and 30 high get tops of 1040 and 1010, and bottomMargin
                    // ends at 70.
                    if (tickers[i].GetTickerLayout().IsTop)
                    {
                        // set on top
                        Canvas.SetTop(tickers[i].GetUserControl(), topMargin);
                        topMargin = topMargin + tickers[i].GetUserControl().Height;
                    }
                    else
                    {
                        // set on bottom
                        double top = this.canvas.Height - bottomMargin - tickers[i].GetUserControl().Height;
                        Canvas.SetTop(tickers[i].GetUserControl(), top);
                        bottomMargin = bottomMargin + tickers[i].GetUserControl().Height;
                    }

                    tickers[i].GetUserControl().Width = canvas.Width;
                }
                else
                {
                    // A hidden ticker adds nothing to either margin.
                    tickers[i].GetUserControl().Visibility = Visibility.Hidden;
                }
            }

            // Running tickers are restarted so their freshly rebuilt data sources start.
            if (tickersStarted)
            {
                Restart();
            }
        }

        /// <summary>
        /// Returns the total height taken at the top as of the last Resize, which is 0 before any
        /// Resize.
        /// </summary>
        public double TopMargin()
        {
            return topMargin;
        }


        /// <summary>
        /// Returns the total height taken at the bottom as of the last Resize, which is 0 before
        /// any Resize.
        /// </summary>
        public double BottomMargin()
        {
            return bottomMargin;
        }


        /// <summary>
        /// The array holds one control per slot, indexed from 0 while ticker numbers start at 1.
        /// </summary>
        TickerInterface[] tickers = new TickerInterface[MAX_TICKERS];


        private const int MAX_TICKERS = 4;
        private double topMargin;
        private double bottomMargin;
        private bool tickersStarted;
        private Canvas canvas;

        public void Clear()
        {

        }

        public void Start()
        {
            DebugUtil.WriteLine("Start ");
            // The flag is set even when no ticker is active, so a later Rebuild or Resize still
            // starts tickers that become active.
            tickersStarted = true;

            foreach (TickerInterface tickerUC in tickers)
            {
                if (tickerUC.IsActive())
                {
                    tickerUC.Start();
                }
            }
        }

        public void Restart()
        {
            DebugUtil.WriteLine("Restart ");
            foreach (TickerInterface tickerUC in tickers)
            {
                if (tickerUC.IsActive())
                {
                    tickerUC.Restart();
                }
            }
        }

        private void Stop()
        {
            // This is only called from Rebuild, which reads tickersStarted before calling it.
            tickersStarted = false;
            foreach (TickerInterface tickerUC in tickers)
            {
                if (tickerUC.IsActive())
                {
                    tickerUC.Stop();
                }
            }
        }

        public void BringTickersToTop()
        {
            for (int i = 0; i < tickers.Count(); i++)
            {
                // Later slots get a higher ZIndex, so they draw above earlier ones, and all
                // tickers draw above canvas children with a ZIndex below 1000.
                Panel.SetZIndex(tickers[i].GetUserControl(), 1000 + i);
            }
        }
    }
}
