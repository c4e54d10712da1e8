/*
 * Fills up to seven bound sets of WPF text blocks with air-quality readings and colours each
 * reading by pollutant limits. A screen first binds its controls with SetTextBlocks, once per slot
 * in display order. SetParamValue then writes each reading into the next bound slot that is still
 * empty and widens the shared measurement time range. CommitData writes that range and collapses
 * the grid rows and columns of slots left unused, and Clear undoes texts, codes, range and
 * collapsed sizes so the cycle can repeat. SetLevelDesc and AirIndexTrnsTo6scale handle the
 * overall index apart from the per-pollutant slots.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxriTo.Enums;

namespace CalraRa.Utils
{
    public class AirSensorHelper
    {
        /// <summary>
        /// Index values 0 to 5 match the positions in ThresholdColor and the cases in
        /// LangUtils.GetAirQualityIndexName.
        /// </summary>
        public const int AIR_INDEX_VERY_GOOD = 0;
        public const int AIR_INDEX_GOOD = 1;
        public const int AIR_INDEX_FAIR = 2;
        public const int AIR_INDEX_MODERATE = 3;
        public const int AIR_INDEX_POOR = 4;
        public const int AIR_INDEX_VERYPOOR = 5;
        /// <summary>
        /// Pollutant codes are compared against the trimmed, upper-cased code passed to
        /// SetParamValue.
        /// </summary>
        public const string PM10 = "PM10";
        public const string PM25 = "PM2.5";
        public const string SO2 = "SO2";
        public const string NO2 = "NO2";
        public const string CO = "CO";
        public const string C6H6 = "C6H6";
        public const string O3 = "O3";

        /// <summary>
        /// Each array holds five ascending limits that split a value into six bands, one per
        /// ThresholdColor entry. The limits must stay ascending and there must be one fewer limit
        /// than colours, or GetThresholdColor picks the wrong band or indexes past the palette. The
        /// CO limits apply to the value after SetParamValue has divided it by 1000.
        /// </summary>
        int[] ThresholdPM10 = { 20, 50, 80, 110, 150 };
        int[] ThresholdPM25 = { 13, 35, 55, 75, 110 };
        int[] ThresholdSO2 = { 50, 100, 200, 350, 500 };
        int[] ThresholdNO2 = { 40, 100, 150, 200, 400 };
        int[] ThresholdCO = { 3, 7, 11, 15, 21 };
        int[] ThresholdC6H6 = { 6, 11, 16, 21, 51 };
        int[] ThresholdO3 = { 70, 120, 150, 180, 240 };
        /// <summary>
        /// Six band colours from best to worst; index i is both band i in GetThresholdColor and air
        /// index i in SetLevelDesc.
        /// </summary>
        public Color[] ThresholdColor = {
            Color.FromRgb(0x00, 0xAF, 0x00),
            Color.FromRgb(0x4A, 0xFF, 0x00),
            Color.FromRgb(0xF2, 0xFF, 0x00),
            Color.FromRgb(0xFF, 0xA1, 0x00),
            Color.FromRgb(0xFF, 0x00, 0x00),
            Color.FromRgb(0xBF, 0x00, 0x00) };

        /// <summary>
        /// Seven slots, all created in the constructor so no entry is ever null; a slot counts as
        /// bound once its codeTextBlock is set.
        /// </summary>
        SensorText[] sensorTextList = new SensorText[7];
        /// <summary>
        /// Earliest and latest measurement times seen by SetParamValue since the last Clear;
        /// CommitData prints them.
        /// </summary>
        System.Nullable<DateTime> valueDateFrom = null;
        System.Nullable<DateTime> valueDateTo = null;
        ParamAirQuality paramAirQuality = ParamAirQuality.TableLayout;

        /// <summary>
        /// Opacity given to every background brush that SetParamValue and SetLevelDesc create
        /// afterwards, so set it before those calls.
        /// </summary>
        public double borderOpacity = 1;

        public AirSensorHelper(ParamAirQuality pAirQuality)
        {
            paramAirQuality = pAirQuality;
            for (int i = 0; i < 7; i++)
            {
                sensorTextList[i] = new SensorText();
            }
        }

        private Color GetThresholdColor(int[] thresholdVal, double value)
        {
            // Starts at the best band and moves up for each limit the value reaches; because the
            // limits ascend, the last one reached wins. Example for PM10 with 60: 60 >= 20 gives
            // colour 1, 60 >= 50 gives colour 2, 80 is not reached, so colour 2. A value below 20
            // keeps colour 0, and 150 or more gives colour 5.
            Color retColor = ThresholdColor[0];

            for (int i = 0; i < thresholdVal.Length; i++)
            {
                if (value>= thresholdVal[i])
                {
                    retColor = ThresholdColor[i+1];
                }
            }

            return retColor;
        }

        private Color? GetThresholdColor(string paramCode, double value)
        {
            // Returns null for any code outside the seven constants, which makes SetParamValue
            // leave that slot's border and value colour as they were.
            if (paramCode.Trim().ToUpper().Equals(PM10))
            {
                return GetThresholdColor(ThresholdPM10, value);
            } 
            else if (paramCode.Trim().ToUpper().Equals(PM25))
            {
                return GetThresholdColor(ThresholdPM25, value);
            }
            else if (paramCode.Trim().ToUpper().Equals(SO2))
            {
                return GetThresholdColor(ThresholdSO2, value);
            }
            else if (paramCode.Trim().ToUpper().Equals(NO2))
            {
                return GetThresholdColor(ThresholdNO2, value);
            }
            else if (paramCode.Trim().ToUpper().Equals(CO))
            {
                return GetThresholdColor(ThresholdCO, value);
            }
            else if (paramCode.Trim().ToUpper().Equals(C6H6))
            {
                return GetThresholdColor(ThresholdC6H6, value);
            }
            else if (paramCode.Trim().ToUpper().Equals(O3))
            {
                return GetThresholdColor(ThresholdO3, value);
            }
            return null;
        }

        /// <summary>
        /// The shorter overloads pass null for the rows and column they don't take.
        /// </summary>
        public void SetTextBlocks(TextBlock codeTextBlock, TextBlock valueTextBlock, TextBlock descriptionTextBlock, Border border)
        {
            SetTextBlocks(codeTextBlock, valueTextBlock, descriptionTextBlock, border, null, null, null);
        }

        public void SetTextBlocks(TextBlock codeTextBlock, TextBlock valueTextBlock, TextBlock descriptionTextBlock, Border border, ColumnDefinition col)
        {
            SetTextBlocks(codeTextBlock, valueTextBlock, descriptionTextBlock, border, null, null, null, col);
        }

        public void SetTextBlocks(TextBlock codeTextBlock, TextBlock valueTextBlock, TextBlock descriptionTextBlock, Border border, RowDefinition row1, RowDefinition row2, RowDefinition row3)
        {
            SetTextBlocks(codeTextBlock, valueTextBlock, descriptionTextBlock, border, row1, row2, row3, null);
        }
        
        /// <summary>
        /// Binds the controls to the first slot that has none yet, so slots fill in call order;
        /// once all seven are bound, further calls change nothing. A null row or column only means
        /// that slot has nothing to collapse in CommitData.
        /// </summary>
        public void SetTextBlocks(TextBlock codeTextBlock, TextBlock valueTextBlock, TextBlock descriptionTextBlock, Border border, RowDefinition row1, RowDefinition row2, RowDefinition row3, ColumnDefinition col)
        {
            foreach (SensorText sensorText in sensorTextList)
            {
                if (sensorText.codeTextBlock != null) continue;

                sensorText.SetTextBlocks(codeTextBlock, valueTextBlock, descriptionTextBlock, border, row1, row2, row3, col);
                break;
            }
        }

        /// <summary>
        /// Acts only on bound slots; unbound ones are skipped because their text blocks are null.
        /// </summary>
        public void SetTextCapitals(System.Windows.FontCapitals fontCapitals)
        {
            foreach (SensorText sensorText in sensorTextList)
            {
                if (sensorText.codeTextBlock != null)
                {
                    sensorText.codeTextBlock.Typography.Capitals = fontCapitals;
                    sensorText.valueTextBlock.Typography.Capitals = fontCapitals;
                    sensorText.descriptionTextBlock.Typography.Capitals = fontCapitals;
                }
            }
        }

        public void SetTextForeground(Brush foreground)
        {
            foreach (SensorText sensorText in sensorTextList)
            {
                if (sensorText.codeTextBlock != null)
                {
                    sensorText.codeTextBlock.Foreground = foreground;
                    sensorText.valueTextBlock.Foreground = foreground;
                    sensorText.descriptionTextBlock.Foreground = foreground;
                    // Also removes any band colour that SetParamValue set, so calling this after
                    // the readings drops their background colouring.
                    sensorText.border.Background = null;
                }
            }
        }

        /// <summary>
        /// Marks the fourth slot as taken but without a code: SetParamValue skips it, and
        /// CommitData collapses it because its code is empty. Clear resets the mark, so this must
        /// be called again after each Clear.
        /// </summary>
        public void SetParam4ColumnEmpty()
        {
            sensorTextList[3].hasParam = true;
        }

        public void SetParamValue(string paramCode, double dataValue, DateTime valueDate)
        {
            double val = dataValue;

            // CO is divided by 1000 before it is displayed, coloured and compared with its limits.
            if (paramCode.Trim().ToUpper().Equals(CO))
            {
                val /= 1000;
            }

            foreach (SensorText sensorText in sensorTextList)
            {
                // Takes the first bound slot not yet holding a reading; if none is left, the
                // reading is dropped, but its time still widens the range below.
                if (sensorText.codeTextBlock == null || sensorText.HasParam()) continue;

                sensorText.SetCode(paramCode);
                sensorText.codeTextBlock.Text = paramCode;
                // Rounded to one decimal and formatted with the current culture.
                sensorText.valueTextBlock.Text = Math.Round(val, 1).ToString();
                sensorText.descriptionTextBlock.Text = LangUtils.GetAirQualityParamName(paramCode, paramAirQuality == ParamAirQuality.HorizontalLayout);

                System.Nullable<Color> tColor = GetThresholdColor(paramCode, val);

                // An unknown code still occupies the slot and shows its texts, but gets no
                // colours.
                if (!tColor.HasValue) break;

                sensorText.border.Background = new SolidColorBrush((Color)tColor);
                sensorText.border.Background.Opacity = borderOpacity;

                // Chooses white text on dark backgrounds by comparing the sum of the three
                // channels with 370. Example: the first colour sums to 0xAF = 175, so white; the
                // third sums to 0xF2 + 0xFF = 497, so black.
                Color txtColor = ((((Color)tColor).R + ((Color)tColor).G + ((Color)tColor).B) < 370) ? Colors.White : Colors.Black;

                sensorText.valueTextBlock.Foreground = new SolidColorBrush(txtColor);
                break;
            }

            try
            {
                // Keeps the earliest and the latest time across all readings since the last Clear.
                if (!valueDateFrom.HasValue || ((System.DateTime)valueDateFrom) > valueDate)
                {
                    valueDateFrom = valueDate;
                }

                if (!valueDateTo.HasValue || ((System.DateTime)valueDateTo) < valueDate)
                {
                    valueDateTo = valueDate;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Maps 1 to 0, 2 to 1, 3 to 3, 4 to 4 and 5 to 5 by subtracting one and then stepping over
        /// band 2, so band 2 is never produced. An input of 0 gives -1, which SetLevelDesc treats
        /// as out of range and GetAirQualityIndexName as no index.
        /// </summary>
        public int AirIndexTrnsTo6scale(int airIndex5scale)
        {
            // z 0=Nezn., 1=Velmi dobr., 2=Dobrá,    3=Průměrná, 4=Nevyhovující, 5=Velmi nevyhovující
            // na 0=Velmi dobr, 1=Dobrá,   2=Celkem,   3=Průměrná, 4=Nevyhovující, 5=Velmi nevyhovující
            airIndex5scale--;

            if (airIndex5scale >= 2) airIndex5scale++;

            return airIndex5scale;
        }

        public void SetLevelDesc(int airIndex, string levelName, TextBlock textDesc, Border borderDesc)
        {
            textDesc.Text = levelName;

            // An index outside 0 to 5 sets only the text and leaves the border and text colours
            // unchanged.
            if (airIndex > -1 && airIndex < ThresholdColor.Length)
            {
                Color tColor = ThresholdColor[airIndex];

                borderDesc.Background = new SolidColorBrush(tColor);
                borderDesc.Background.Opacity = borderOpacity;

                // Uses 384 as the dark-background limit where SetParamValue uses 370; no palette
                // colour sums to a value between the two, so both give the same text colour for
                // every band.
                Color txtColor = ((tColor.R + tColor.G + tColor.B) < 384) ? Colors.White : Colors.Black;

                textDesc.Foreground = new SolidColorBrush(txtColor);
            }
        }

        public void CommitData(TextBlock textFooterTime, TextBlock textFooterTime2 = null, TextBlock textFooterSource = null, string sourceName = "")
        {
            // Both time blocks are emptied first, so they stay blank unless both ends of the range
            // are known.
            textFooterTime.Text = "";
            if (textFooterTime2 != null) textFooterTime2.Text = "";
            if (valueDateFrom.HasValue && valueDateTo.HasValue)
            {
                textFooterTime.Text = ((System.DateTime)valueDateFrom).ToString("dd-MM-yyyy HH:mm");

                // On one day, or with no second block, a single line shows the start date and time
                // plus "-end time" when the times differ: readings at 10:00 and 12:00 on one day
                // give "dd-MM-yyyy 10:00-12:00", and on different days without a second block the
                // end date is not shown. On different days with a second block, the full end goes
                // there.
                if (((System.DateTime)valueDateFrom).Date == ((System.DateTime)valueDateTo).Date || textFooterTime2 == null)
                {
                    if (((System.DateTime)valueDateFrom).TimeOfDay != ((System.DateTime)valueDateTo).TimeOfDay)
                    {
                        textFooterTime.Text += "-" + ((System.DateTime)valueDateTo).ToString("HH:mm");
                    }
                }
                else
                {
                    textFooterTime2.Text = ((System.DateTime)valueDateTo).ToString("dd-MM-yyyy HH:mm");
                } 
            }

            if (textFooterSource != null)
            {
                textFooterSource.Text = sourceName;
            }
            else
            {
                // Without a source block the name is appended after a space, even when the time
                // text is empty.
                textFooterTime.Text += " " + sourceName;
            }

            for (int i=0; i < sensorTextList.Length; i++)
            {
                SensorText sensorText = sensorTextList[i];

                // A slot is collapsed when it holds no reading or was reserved with an empty code
                // by SetParam4ColumnEmpty. A row whose row1 is also used by an earlier slot is
                // left visible, so a shared row stays when only one of its slots is empty; columns
                // are always collapsed.
                if (!sensorText.HasParam() || string.IsNullOrEmpty(sensorText.GetCode()))
                {
                    if (sensorText.row1 != null && !SameRowIsBefore(i)) sensorText.row1.Height = new System.Windows.GridLength(0);
                    if (sensorText.row2 != null && !SameRowIsBefore(i)) sensorText.row2.Height = new System.Windows.GridLength(0);
                    if (sensorText.row3 != null && !SameRowIsBefore(i)) sensorText.row3.Height = new System.Windows.GridLength(0);
                    if (sensorText.col != null) sensorText.col.Width = new System.Windows.GridLength(0);
                }
            }
        }

        /// <summary>
        /// Compares only the row1 references of earlier slots, and the result guards row2 and row3
        /// as well.
        /// </summary>
        private bool SameRowIsBefore(int index)
        {
            for (int i = 0; i < index; i++)
            {
                if (sensorTextList[i].row1 == sensorTextList[index].row1) return true;
            }
            return false;
        }

        public void Clear()
        {
            // Collapsed rows and columns return to the sizes captured when each slot was bound;
            // border and text colours are not reset.
            valueDateFrom = null;
            valueDateTo = null;

            foreach (SensorText sensorText in sensorTextList)
            {
                if (sensorText.codeTextBlock != null)
                {
                    sensorText.ClearCode();
                    sensorText.codeTextBlock.Text = "";
                    sensorText.valueTextBlock.Text = "";
                    sensorText.descriptionTextBlock.Text = "";

                    if (sensorText.row1 != null) sensorText.row1.Height = sensorText.row1DefHeight;
                    if (sensorText.row2 != null) sensorText.row2.Height = sensorText.row2DefHeight;
                    if (sensorText.row3 != null) sensorText.row3.Height = sensorText.row3DefHeight;
                    if (sensorText.col != null) sensorText.col.Width = sensorText.colDefWidth;
                }
            }
        }
    }

    /// <summary>
    /// Holds one slot's controls together with the row heights and column width they had when
    /// bound, so Clear can restore what CommitData set to zero. hasParam stays true after SetCode
    /// until ClearCode.
    /// </summary>
    public class SensorText
    {
        public bool hasParam = false;
        public TextBlock codeTextBlock;
        public TextBlock valueTextBlock;
        public TextBlock descriptionTextBlock;
        public Border border;
        public RowDefinition row1;
        public RowDefinition row2;
        public RowDefinition row3;
        public ColumnDefinition col;
        public GridLength row1DefHeight;
        public GridLength row2DefHeight;
        public GridLength row3DefHeight;
        public GridLength colDefWidth;
        private String paramCode { get; set; }

        public SensorText()
        {
            hasParam = false;
            paramCode = "";
        }

        public void SetCode(string paramCode)
        {
            hasParam = true;
            this.paramCode = paramCode;
        }

        public string GetCode()
        {
            return paramCode;
        }

        public void ClearCode()
        {
            hasParam = false;
            paramCode = "";
        }

        public bool HasParam()
        {
            return hasParam;
        }

        public void SetTextBlocks(TextBlock codeTextBlock, TextBlock valueTextBlock, TextBlock descriptionTextBlock, Border border, RowDefinition row1, RowDefinition row2, RowDefinition row3, ColumnDefinition col)
        {
            this.codeTextBlock = codeTextBlock;
            this.valueTextBlock = valueTextBlock;
            this.descriptionTextBlock = descriptionTextBlock;
            this.border = border;
            this.row1 = row1;
            this.row2 = row2;
            this.row3 = row3;
            this.col = col;

            // Sizes are captured only here, so Clear later overwrites any size these rows or the
            // column were given after binding.
            if (this.row1 != null) row1DefHeight = this.row1.Height;
            if (this.row2 != null) row2DefHeight = this.row2.Height;
            if (this.row3 != null) row3DefHeight = this.row3.Height;
            if (this.col != null) colDefWidth = this.col.Width;
        }

    }

}
