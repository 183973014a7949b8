/*
 * Builds a landscape PDF report of simulation results, with one table per result group.
 * CreateResultsPdf must run first. It deletes any existing file, creates the document, pens and
 * brushes in the shared fields, and draws the title page. It then hands ExportCallback to
 * ResultsExport.Export, which calls it once per non-empty group. Each callback adds pages with
 * headings and a table, breaking every 13 rows and repeating the header on each continuation page.
 * After all groups are drawn, an encrypted timestamp is written at the bottom of the title page
 * and the document is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using EvlaFen.Common.BL.BO;
using static EvlaFen.Common.BL.BO.SimulationResults;
using EvlaFen.Common.ExportResults;

namespace EvlaFen.Common.Export
{
    public class Pdf
    {
        private LocationTypes? _Location;
        private ResultsTypes? _ResultType;
        private Simulation _Simulation;
        /// <summary>
        /// Decides which rows get the highlight fill.
        /// </summary>
        private IExportResult _IExportResult;

        /// <summary>
        /// Location and result type are passed on to ResultsExport.Export, where a null in either
        /// lets every value through.
        /// </summary>
        public Pdf(LocationTypes? location, ResultsTypes? resultType, Simulation simulation, IExportResult iExportResult)
        {
            _Location = location;
            _ResultType = resultType;
            _Simulation = simulation;
            _IExportResult = iExportResult;
        }

        /// <summary>
        /// Called by ResultsExport.Export for one group of items, and relies on the document, pens
        /// and brushes already set by CreateResultsPdf. Draws the group starting on a fresh page,
        /// leaving gfx and font pointing at the last page drawn.
        /// </summary>
        public void ExportCallback(SimulationResultSectionDataItem[] items, LocationTypes loopLocation, EnvironmentTypes environment, bool loopOffsite, ResultsTypes loopResultType, ResultsSectionTypes resultsSectionType, bool loopSubslab, IResultsFormat resultsFormat)
        {
            // An empty group adds no page at all.
            if (items.Length == 0)
            {
                return;
            }

            string tStr;

            // Each group starts on its own 29 x 20 cm landscape page.
            PdfPage page = document.AddPage();
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;
            page.Width = new XUnit(29, XGraphicsUnit.Centimeter);
            page.Height = new XUnit(20, XGraphicsUnit.Centimeter);

            gfx = XGraphics.FromPdfPage(page);

            // Vertical layout cursor in points: 30 top margin, +26 after the title, +21 after the
            // subtitle and a 30 gap, so the table starts at 107.
            int actualY = 30;

            // The onsite or offsite label only appears for outdoor groups; indoor groups get an
            // empty string in that slot.
            tStr = string.Format(
                Texts.Get("PdfTitles.ResultsFormattedString"), 
                loopLocation.GetEnumText(),
                loopLocation == LocationTypes.Outdoor ? (loopOffsite ? Texts.Get("PdfTitles.Offsite") : Texts.Get("PdfTitles.Onsite")) : "",
                environment.GetEnumText()
                );

            font = new XFont("Times New Roman", 22, XFontStyle.Bold);

            gfx.DrawString(
                tStr,
                font,
                XBrushes.Black,
                new XRect(0, actualY, page.Width, 25),
                XStringFormats.Center);
            actualY += 26;

            // Any result type other than Risk is labelled as CAcc.
            string strRiskCAcc = loopResultType == ResultsTypes.Risk ? Texts.Get("PdfTitles.Risk") : Texts.Get("PdfTitles.CAcc");

            tStr = string.Format("{0} - {1}{2}", strRiskCAcc, loopSubslab ? Texts.Get("PdfTitles.Subslab") : "", resultsSectionType.GetEnumText());

            font = new XFont("Times New Roman", 18, XFontStyle.Regular);
            gfx.DrawString(
                tStr,
                font,
                XBrushes.Black,
                new XRect(0, actualY, page.Width, 20), XStringFormats.Center);
            actualY += 21;

            int[] widths = null;
            string[] headers = null;
            // Header cells are 25 points high and data rows 32, which leaves room for up to three
            // wrapped text lines per cell.
            int numItems = items.Length;
            int headerHeight = 25;
            int rowHeight = 32;

            // this is data actually displayed, before calculating the needed dimensions
            string[][] stringValues = new string[numItems][];
            bool[][] boolIsError = new bool[numItems][];
            bool[] boolIsHighlighted = new bool[numItems];

            actualY += 30;

            // Passed by ref to every GetValue and GetIsError call, so anything a column stores in
            // it is seen by the next call.
            Type resultType = null;
            for (int i = 0; i < items.Length; i++)
            {
                SimulationResultSectionDataItem item = items[i];
                // The format depends only on environment and result type, so each item yields the
                // same columns. Widths and headers are rebuilt per item, and the table uses the
                // last item's copy.
                var resultFormat = resultsFormat.GetFormat(environment, loopResultType);
                var columns = resultFormat.Columns;

                widths = new int[columns.Length];
                headers = new string[columns.Length];
                stringValues[i] = new string[columns.Length];
                boolIsError[i] = new bool[columns.Length];

                for (int j = 0; j < columns.Length; j++)
                {
                    var column = columns[j];

                    // Columns share the width equally after a 10-point margin on each side, using
                    // integer division. A width value of 820 with 8 columns gives (820 - 20) / 8 =
                    // 100 each.
                    widths[j] = ((int)page.Width.Value - 20) / widths.Length;
                    headers[j] = column.HeaderTextMultiline;
                    // A value that is not a string becomes null, and that cell stays blank because
                    // empty or whitespace text is never drawn.
                    stringValues[i][j] = column.GetValue(item, ref resultType) as string;
                    boolIsError[i][j] = column.GetIsError(item, ref resultType);
                    // Highlighting is per item, so repeating it for each column rewrites the same
                    // entry.
                    boolIsHighlighted[i] = _IExportResult.GetIsHighlight(item);
                }
            }

            if (widths == null || headers == null)
            {
                return;
            }

            int x = 10;

            // With zero columns the table is skipped and only the titles remain.
            if (headers.Length > 0 && numItems > 0)
            {
                // At most 13 data rows fit on a page.
                int firstOnNewPage = 13;
                // Continuation pages start their table at the same height as the first page,
                // leaving the title area blank because titles are not redrawn.
                int firstOnNewPageActualY = actualY;

                List<int> numRowsList = new List<int>();

                // Splits the items into page-sized chunks: 30 items give row counts [13, 13, 4].
                for (int ai = 0; ai < numItems; ai++)
                {
                    if (ai % firstOnNewPage == 0)
                    {
                        numRowsList.Add(0);
                    }
                    numRowsList[numRowsList.Count - 1]++;
                }

                List<int> numRowsSumList = new List<int>();
                // Running totals of those counts are [13, 26, 30] for 30 items; each total is the
                // index of the first item on the next page.
                for (int ai = 0; ai < numRowsList.Count; ai++)
                {
                    numRowsSumList.Add(numRowsList.Take(ai + 1).Sum());
                }

                // print whole table
                for (int i = 0; i < numItems; i++)
                {
                    // The page holding item i is the index of the first running total above i. For
                    // i = 13 in the 30-item example, that total is 26, at index 1.
                    int loopFirstOnPage = numRowsSumList.IndexOf((numRowsSumList.First(r => r > i)));

                    // Item i starts a new page when it equals a running total, as items 13 and 26
                    // do in the example; item 0 reuses the page added above.
                    if (numRowsSumList.Contains(i))
                    {
                        // new page
                        page = document.AddPage();
                        page.Orientation = PdfSharpCore.PageOrientation.Landscape;
                        page.Width = new XUnit(29, XGraphicsUnit.Centimeter);
                        page.Height = new XUnit(20, XGraphicsUnit.Centimeter);

                        gfx = XGraphics.FromPdfPage(page);

                        actualY = firstOnNewPageActualY;
                    }

                    // Each page's header and the grid for all its rows are drawn once, before its
                    // first row's text.
                    if (i == 0 || numRowsSumList.Contains(i))
                    {
                        // table header

                        gfx.DrawRectangle(penBlackWide, x, actualY, widths.Sum(), headerHeight);

                        for (int j = 1; j < headers.Length; j++)
                        {
                            gfx.DrawRectangle(penBlackThin, x + widths.Take(j - 1).Sum(), actualY, widths[j], headerHeight);
                        }

                        // A '|' in a header splits it into two lines, drawn 5 points above and
                        // below the cell centre.
                        for (int j = 0; j < headers.Length; j++)
                        {
                            int tWidth = j == 0 ? 0 : widths.Take(j).Sum();

                            tStr = headers[j];
                            if (tStr.IndexOf("|") >= 0) {
                                font = new XFont("Times New Roman", 9, XFontStyle.Bold);

                                gfx.DrawString(
                                    tStr.Substring(0, tStr.IndexOf("|")).Trim(),
                                    font,
                                    XBrushes.Black,
                                    new XRect(x + tWidth, actualY - 5, widths[j], headerHeight),
                                    XStringFormats.Center);

                                font = new XFont("Times New Roman", 9, XFontStyle.Bold);

                                gfx.DrawString(
                                    tStr.Substring(tStr.IndexOf("|") + 1).Trim(),
                                    font,
                                    XBrushes.Black,
                                    new XRect(x + tWidth, actualY + 5, widths[j], headerHeight),
                                    XStringFormats.Center);

                            } else {
                                font = new XFont("Times New Roman", 9, XFontStyle.Bold);

                                gfx.DrawString(
                                    tStr,
                                    font,
                                    XBrushes.Black,
                                    new XRect(x + tWidth, actualY, widths[j], headerHeight),
                                    XStringFormats.Center);
                            }
                        }

                        // After the header, the cursor sits at the top of this page's first data
                        // row.
                        actualY += headerHeight;

                        // table row

                        gfx.DrawRectangle(penBlackWide, x, actualY, widths.Sum(), numRowsList[loopFirstOnPage] * rowHeight);

                        // Draws one bordered strip per row on this page. A highlighted row is
                        // filled first, so its border stays visible over the fill.
                        for (int j = 0; j < numRowsList[loopFirstOnPage]; j++)
                        {
                            // Maps the page-local row j to an item index by adding the items on
                            // earlier pages: on page 1 of the example, j = 0 is item 13.
                            if (boolIsHighlighted[j + (loopFirstOnPage == 0 ? 0 : numRowsSumList[loopFirstOnPage - 1])])
                            {
                                gfx.DrawRectangle(
                                    thresholdHighlighter,
                                    x, actualY + rowHeight * j, widths.Sum(), rowHeight);
                            }

                            gfx.DrawRectangle(
                                penBlackThin,
                                x, actualY + rowHeight * j, widths.Sum(), rowHeight);
                        }

                        for (int j = 1; j < headers.Length; j++)
                        {
                            gfx.DrawRectangle(penBlackThin, x + widths.Take(j - 1).Sum(), actualY, widths[j], numRowsList[loopFirstOnPage] * rowHeight);
                        }
                    }

                    // rows

                    string[] rowItem = stringValues[i];

                    // Draws the cell texts of item i into the row at the current cursor.
                    for (int j = 0; j < rowItem.Length; j++)
                    {
                        tStr = rowItem[j];
                        if (!string.IsNullOrWhiteSpace(tStr))
                        {
                            XBrush brush;
                            XFontStyle xFontStyle;
                            // Cells flagged as errors are drawn in bold red.
                            if (boolIsError[i][j])
                            {
                                brush = redTextBrush;
                                xFontStyle = XFontStyle.Bold;
                            }
                            else
                            {
                                brush = XBrushes.Black;
                                xFontStyle = XFontStyle.Regular;
                            }

                            // The horizontal offset of column j is the sum of the widths before
                            // it.
                            int tX = j == 0 ? 0 : widths.Take(j).Sum();
                            font = new XFont("Times New Roman", 9, xFontStyle);

                            // Word-wraps the cell into at most three lines. Whatever is left after
                            // two lines goes whole into the third, even if it is too wide.
                            List<string> tStrList = new List<string>();
                            String tStr2 = tStr.Trim();

                            while (!string.IsNullOrWhiteSpace(tStr2))
                            {
                                if (tStrList.Count == 2)
                                {
                                    tStrList.Add(tStr2);
                                    tStr2 = "";
                                    continue;
                                }

                                string tStr3 = tStr2;

                                XSize xSizeStr = gfx.MeasureString(tStr2, font);

                                // Text is broken only if it has an inner space and is at least as
                                // wide as the column less 5 points; otherwise the whole remainder
                                // becomes one line.
                                if (tStr2.Trim().IndexOf(" ") > 0 && xSizeStr.Width >= widths[j] - 5)
                                {
                                    tStr3 = "";
                                    // Adds words while the line stays under the limit. A first
                                    // word that is already too wide is used on its own.
                                    List<string> tStrList2 = tStr2.Split(' ').Select(w => w.Trim()).ToList();

                                    while (tStrList2.Count > 0)
                                    {
                                        string title = tStrList2[0];
                                        tStrList2.RemoveAt(0);

                                        xSizeStr = gfx.MeasureString(tStr3 + " " + title, font);
                                        if (xSizeStr.Width >= widths[j] - 5)
                                        {
                                            if (string.IsNullOrWhiteSpace(tStr3))
                                            {
                                                tStr3 = title;
                                            }
                                            break;
                                        }

                                        tStr3 += " " + title;
                                    }
                                }

                                tStrList.Add(tStr3);

                                // A broken line begins with the space added before its first word,
                                // so cutting its length off the remainder also drops the space
                                // before the next word. In 'aa bb cc', the line ' aa bb' leaves
                                // 'cc'.
                                tStr2 = tStr2.Substring(tStr3.Length);
                            }

                            // One line is centred in the row, two are shifted 5 points up and
                            // down, and three sit 10 points above, at and 10 points below the
                            // centre.
                            if (tStrList.Count == 1)   {
                                gfx.DrawString(
                                    tStrList[0],
                                        font,
                                        brush,
                                        new XRect(x + tX, actualY, widths[j], rowHeight),
                                        XStringFormats.Center);
                            } else if (tStrList.Count == 2) {

                                gfx.DrawString(
                                    tStrList[0],
                                        font,
                                        brush,
                                        new XRect(x + tX, actualY - 5, widths[j], rowHeight),
                                        XStringFormats.Center);

                                gfx.DrawString(
                                    tStrList[1],
                                        font,
                                        brush,
                                        new XRect(x + tX, actualY + 5, widths[j], rowHeight),
                                        XStringFormats.Center);

                            } else {

                                gfx.DrawString(
                                    tStrList[0],
                                        font,
                                        brush,
                                        new XRect(x + tX, actualY - 10, widths[j], rowHeight),
                                        XStringFormats.Center);

                                gfx.DrawString(
                                    tStrList[1],
                                        font,
                                        brush,
                                        new XRect(x + tX, actualY, widths[j], rowHeight),
                                        XStringFormats.Center);

                                gfx.DrawString(
                                    tStrList[2],
                                        font,
                                        brush,
                                        new XRect(x + tX, actualY + 10, widths[j], rowHeight),
                                        XStringFormats.Center);
                            }
                        }
                    }

                    // Moves to the next row. On a new page, the cursor was reset and then moved
                    // past the header.
                    actualY += rowHeight; // table row height
                }
            }
        }

        /// <summary>
        /// Drawing state shared with ExportCallback. CreateResultsPdf creates the document, pens
        /// and brushes, and each new page replaces gfx.
        /// </summary>
        private XGraphics gfx;
        private XFont font;
        private PdfDocument document;
        private XPen penBlackThin;
        private XPen penBlackWide;
        private XBrush thresholdHighlighter;
        private XBrush redTextBrush;

        /// <summary>
        /// Builds and saves the whole report at fileName, replacing any existing file. The
        /// constructor's location and result type decide which groups reach ExportCallback.
        /// </summary>
        public void CreateResultsPdf(string fileName, ISimulationCalculator simulationCalculator, IResultsFormat resultsFormat, string docTitle, string firstPageLine1, string firstPageLine2, FilterData filters)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            penBlackThin = new XPen(XColor.FromKnownColor(XKnownColor.Black), 1);
            penBlackWide = new XPen(XColor.FromKnownColor(XKnownColor.Black), 2);
            // Light green fills highlighted rows, and red marks error cells.
            thresholdHighlighter = XBrushes.LightGreen;
            redTextBrush = XBrushes.Red;

            document = new PdfDocument();
            document.Info.Title = docTitle;

            PdfPage page = document.AddPage();
            page.Orientation = PdfSharpCore.PageOrientation.Landscape;
            
            page.Width = new XUnit(29, XGraphicsUnit.Centimeter);
            page.Height = new XUnit(20, XGraphicsUnit.Centimeter);

            gfx = XGraphics.FromPdfPage(page);
            // Kept so the footer can still be drawn on the title page after the callbacks have
            // moved gfx to later pages.
            XGraphics firstPageGfx = gfx;

            // first page

            font = new XFont("Times New Roman", 28, XFontStyle.BoldItalic);
            // The two title lines are centred horizontally, with the first box 50 points above
            // mid-page and the second 10 points above it.
            gfx.DrawString(
                firstPageLine1, 
                font, 
                XBrushes.Black,
                new XRect(0, page.Height.Value / 2 - 50, page.Width, 35),
                XStringFormats.Center
                );

            font = new XFont("Times New Roman", 18, XFontStyle.Regular);
            gfx.DrawString(
                firstPageLine2, 
                font, 
                XBrushes.Black,
                new XRect(0, page.Height.Value / 2 - 10, page.Width, 35),
                XStringFormats.Center
                );

            // Appends pages for each non-empty result group, in the order ResultsExport visits
            // them.
            ResultsExport.Export(_Simulation, simulationCalculator, _Location, _ResultType, ExportCallback, resultsFormat, filters);

            // footer
            DateTime now = DateTime.Now;
            // The footer is the current local time as 14 digits, encrypted and printed in a
            // 5-point font near the bottom of the title page.
            string dtString = now.ToString("yyyyMMddHHmmss");
            Encryption encryption = new Encryption(76, 34);
            string dateEd = encryption.Encrypt(dtString);

            font = new XFont("Times New Roman", 5, XFontStyle.Regular);
            firstPageGfx.DrawString(
                dateEd,
                font,
                XBrushes.Black,
                new XRect(0, page.Height.Value - 30, page.Width, 15),
                XStringFormats.Center
                );

            // save
            document.Save(fileName);
        }
    }
}
