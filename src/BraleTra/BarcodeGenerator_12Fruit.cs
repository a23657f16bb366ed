/*
 * Builds a ticket or report slip for the game and prints it on the default Windows printer through
 * System.Drawing. Bet totals arrive through SetBetValuesFromDraws and land in twelve int fields.
 * UpdateTicketItems copies them as text into a six-by-four grid that the ticket layout reads.
 * PrintTicket, wired to the button in Start, encodes barcodeText as a Code 128 image, writes it to
 * a PNG file and then prints; the PrintPage handler picks one of three layouts from isNetToPay,
 * isCounterSale or neither, and only the plain ticket layout draws the barcode image from that
 * file. PrintReportSummary prints a separate labelled report from a summary object, logging a text
 * preview first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;
using System.Text;
using static DusKaDum.ApiHandler;
using UnityEngine;
using UnityEngine.Device;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using TMPro;
using Application = UnityEngine.Device.Application;
using Image = System.Drawing.Image;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Graphics = System.Drawing.Graphics;


namespace BraleTra
{
    /// <summary>
    /// Public fields are set in the Inspector or by other scripts before printing; the ticket
    /// fields hold sample values until they are overwritten.
    /// </summary>
    public class BarcodeGenerator_12Fruit : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;
        /// <summary>
        /// Chooses "Golden" over "BraleTra" as the game name in Start and as the net-to-pay header;
        /// the counter-sale header does not read it.
        /// </summary>
        public bool isGolden;


        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        /// <summary>
        /// Horizontal position of the barcode image; its vertical position follows the last text
        /// line drawn above it.
        /// </summary>
        public int leftOffset = 50;
        public int topOffset = 30;

        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        /// <summary>
        /// Point size for all three Consolas fonts in the ticket handler; Consolas is monospaced,
        /// so padded columns keep their character widths.
        /// </summary>
        public int textFontSize = 14;
        public float textLineSpacing = 20f;
        [Header("Report Info")]
        public bool isNetToPay = false;
        public bool isCounterSale = false;


        [Header("Ticket Info")]
        private string gameName = "";  // Private and will be set in Start()
        public string terminal = "demo01";
        public string gameId = "8S8FZ5CDJEOH";
        /// <summary>
        /// Overwritten in Start with today's local date, so a value typed here in the Inspector
        /// does not reach the ticket.
        /// </summary>
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        /// <summary>
        /// Replaced by barcodeText in PrintTicket, so a ticket printed through that method shows a
        /// Ticket ID equal to the encoded barcode.
        /// </summary>
        public string ticketId = "0529837594";
        public string reportFromDate = "1/7/2025";
        public string reportToDate = "1/7/2025";
        public string reportPlay = "50";
        public string reportWin = "0";
        public string reportCommission = "";
        public string reportRetailerBonus = "";
        public string reportNetToPay = "50";
        public string outStanding = "50";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        [Header("Ticket Bet Values")]
        public int m_BetValue1 = 0;
        public int m_BetValue2 = 0;
        public int m_BetValue3 = 0;
        public int m_BetValue4 = 0;
        public int m_BetValue5 = 0;
        public int m_BetValue6 = 0;
        public int m_BetValue7 = 0;
        public int m_BetValue8 = 0;
        public int m_BetValue9 = 0;
        public int m_BetValue10 = 0;
        public int m_BetValue11 = 0;
        public int m_BetValue12 = 0;
        /// <summary>
        /// Six rows of [item, points, item, points] holding the twelve items in two columns; for
        /// example, row 2 holds items 5 and 6 with m_BetValue5 and m_BetValue6 as text.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];

        [Header("Report Print Settings")]
        public int reportLeftOffset = 0;
        public int reportTopOffset = 50;
        public float reportLineSpacing = 20f;
        public int reportFontSize = 9;
        /// <summary>
        /// Labels are right-padded with spaces to this many characters so the colons line up in the
        /// monospaced font; with the default 16, "To Date" (7 characters) gets 9 spaces. A label
        /// longer than the width is left as it is.
        /// </summary>
        public int reportLabelWidth = 16;


        void Start()
        {
            if (printButton != null)
            {
                // PrintTicket reads barcodeText when the button is clicked, not when Start runs, so
                // later changes to the field are printed.
                printButton.onClick.AddListener(() => PrintTicket());
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            // Fills the grid from the bet fields as they stand at start-up, so a print made before
            // any draws arrive shows those values.
            UpdateTicketItems();
            // Local clock, day first and zero-padded, so day 7 of month 1 reads 07/01 followed by
            // the four-digit year.
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
            if (isGolden == true)
            {
                gameName = "Golden";
            }
            else
            {
                gameName = "BraleTra";
            }

        }

        public void PrintTicket()
        {
            // The terminal name is the saved login name from PlayerPrefs; an absent key returns an
            // empty string, and the ticket then prints "Terminal: " with nothing after it.
            terminal = PlayerPrefs.GetString("username");
            // Copied before generating, so the Ticket ID line and the barcode carry the same text.
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }

        /// <summary>
        /// Zeroes all twelve totals, then applies each draw by its drawno. A later draw with the
        /// same drawno overwrites an earlier one rather than adding to it: draws (3, 20) and (3,
        /// 40) leave m_BetValue3 at 40.
        /// </summary>
        public void SetBetValuesFromDraws(List<SimpleDraw> draws)
        {
            // Reset all values to 0 before applying new draws
             m_BetValue1 = 0; m_BetValue2 = 0; m_BetValue3 = 0; m_BetValue4 = 0;
             m_BetValue5 = 0; m_BetValue6 = 0; m_BetValue7 = 0; m_BetValue8 = 0;
             m_BetValue9 = 0; m_BetValue10 = 0; m_BetValue11 = 0; m_BetValue12 = 0;

            // Loop through draws and assign values
            foreach (var draw in draws)
            {
                int drawNo = draw.drawno;
                // The int cast drops any fractional part of the total, so 25.9 is stored as 25.
                int drawTotal = (int)draw.drawtotal;

                switch (drawNo)
                {
                    case 1: m_BetValue1= drawTotal; break;
                    case 2: m_BetValue2 = drawTotal; break;
                    case 3: m_BetValue3 = drawTotal; break;
                    case 4: m_BetValue4 = drawTotal; break;
                    case 5: m_BetValue5 = drawTotal; break;
                    case 6: m_BetValue6 = drawTotal; break;
                    case 7: m_BetValue7 = drawTotal; break;
                    case 8: m_BetValue8 = drawTotal; break;
                    case 9: m_BetValue9 = drawTotal; break;
                    case 10: m_BetValue10 = drawTotal; break;
                    case 11: m_BetValue11 = drawTotal; break;
                    case 12: m_BetValue12 = drawTotal; break;
                    default:
                        // Numbers outside 1 to 12 are only logged, and the loop moves on to the
                        // next draw.
                        Debug.LogWarning($"Unhandled drawno: {drawNo}");
                        break;
                }
            }

            // Without this refresh the printed grid would still show the totals from before this
            // call.
            UpdateTicketItems();
        }

        /// <summary>
        /// Rebuilds every cell from the bet fields. The item labels are fixed strings 1 to 12 in
        /// reading order, with odd items in column 0 and even items in column 2.
        /// </summary>
        public void UpdateTicketItems()
        {
            ticketItems[0, 0] = "1";
            ticketItems[0, 1] = m_BetValue1.ToString();
            ticketItems[0, 2] = "2";
            ticketItems[0, 3] = m_BetValue2.ToString();

            ticketItems[1, 0] = "3";
            ticketItems[1, 1] = m_BetValue3.ToString();
            ticketItems[1, 2] = "4";
            ticketItems[1, 3] = m_BetValue4.ToString();

            ticketItems[2, 0] = "5";
            ticketItems[2, 1] = m_BetValue5.ToString();
            ticketItems[2, 2] = "6";
            ticketItems[2, 3] = m_BetValue6.ToString();

            ticketItems[3, 0] = "7";
            ticketItems[3, 1] = m_BetValue7.ToString();
            ticketItems[3, 2] = "8";
            ticketItems[3, 3] = m_BetValue8.ToString();

            ticketItems[4, 0] = "9";
            ticketItems[4, 1] = m_BetValue9.ToString();
            ticketItems[4, 2] = "10";
            ticketItems[4, 3] = m_BetValue10.ToString();

            ticketItems[5, 0] = "11";
            ticketItems[5, 1] = m_BetValue11.ToString();
            ticketItems[5, 2] = "12";
            ticketItems[5, 3] = m_BetValue12.ToString();
        }

        /// <summary>
        /// Renders the barcode at 512x128 pixels, saves it as a PNG, frees the texture, then prints
        /// with the saved path, which the page handler loads.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            int barcodeWidth = 512;
            int barcodeHeight = 128;

            Texture2D barcodeOutput = GenerateBarcode(text, barcodeWidth, barcodeHeight);
            string fileName = "Barcode_" + text + ".png";
            // One file per code text; printing the same code again overwrites the earlier file.
            string savedFilePath = SaveBarcodeToFiles(barcodeOutput, fileName);
            // Once the PNG is on disk the texture is no longer needed, since printing loads the
            // image from the file.
            Destroy(barcodeOutput);
            PrintDirectly(savedFilePath);
        }

        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            // Pure-barcode mode draws bars only, with no digits under them, which is why the page
            // handler prints the readable code as a separate string. Margin adds a quiet zone at
            // each side within the requested size.
            var barcodeWriter = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10,
                    PureBarcode = true
                }
            };

            // The result is raw RGBA bytes, four per pixel. The texture takes its size from
            // pixelData rather than from the arguments, so it matches whatever size the writer
            // produced.
            var pixelData = barcodeWriter.Write(text);

            Texture2D barcodeTexture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            // The byte layout matches TextureFormat.RGBA32, so a raw copy is enough. Every row of
            // a 1D barcode is identical, so the order in which rows are stored does not change the
            // image.
            barcodeTexture.LoadRawTextureData(pixelData.Pixels);
            barcodeTexture.Apply();
            return barcodeTexture;
        }

        /// <summary>
        /// Writes the PNG into a fixed folder on drive C, creating the folder on first use, and
        /// returns the full path that PrintDirectly passes to the page handler.
        /// </summary>
        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngData = texture.EncodeToPNG();
            string directoryPath = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            string filePath = Path.Combine(directoryPath, fileName);
            File.WriteAllBytes(filePath, pngData);
            Debug.Log("Barcode saved to: " + filePath);
            return filePath;
        }

        /// <summary>
        /// The whole layout is in the PrintPage handler, which runs during pd.Print(). It reads the
        /// component's fields at that moment, so the fields as set when this method is called are
        /// what appear on paper.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            PrintDocument pd = new PrintDocument();
            // Margins are in hundredths of an inch; the handler places every line by absolute
            // coordinates built from the offset fields.
            pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            // HasMorePages is never set, so every layout prints as a single page and nothing past
            // the page end is carried onto another.
            pd.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;
                // The fonts are created each time a page is drawn, at the configured size; the
                // barcode-text font has the same settings as the regular one.
                Font regularFont = new Font("Consolas", textFontSize);
                Font boldFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                Font barcodeTextFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                Brush textBrush = Brushes.Black;

                float x = textLeftOffset;
                float y = textTopOffset;
                float lineSpacing = textLineSpacing;

                // Gathers the drawn text for the log preview; the "=" separator lines are drawn
                // but not added to it.
                StringBuilder previewBuilder = new StringBuilder();


                // Picks one of three layouts: net-to-pay report, counter-sale report, or the
                // ticket. Each starts at (textLeftOffset, textTopOffset) and moves down one
                // textLineSpacing per line.
                if (isNetToPay)
                {

                    if (isGolden == true)
                    {
                        g.DrawString("Golden : ", boldFont, textBrush, x, y);
                        previewBuilder.AppendLine("Golden : ");
                        y += lineSpacing;
                    }
                    else
                    {
                        g.DrawString("BraleTra : ", boldFont, textBrush, x, y);
                        previewBuilder.AppendLine("BraleTra : ");
                        y += lineSpacing;
                    }

                    g.DrawString("Net To Pay", regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Net To Pay");
                    y += lineSpacing;

                    g.DrawString(reportFromDate + " TO " + reportToDate, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine(reportFromDate + " TO " + reportToDate);
                    y += lineSpacing;

                    g.DrawString("===========================", regularFont, textBrush, x, y);
                    y += lineSpacing;

                    g.DrawString("Play : " + reportPlay, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Play : " + reportPlay);
                    y += lineSpacing;

                    g.DrawString("Win : " + reportWin, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Win : " + reportWin);
                    y += lineSpacing;

                    g.DrawString("Commission : " + reportCommission, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Commission : " + reportCommission);
                    y += lineSpacing;

                    g.DrawString("Retailer Bonus : " + reportRetailerBonus, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Retailer Bonus : " + reportRetailerBonus);
                    y += lineSpacing;

                    g.DrawString("===========================", regularFont, textBrush, x, y);
                    y += lineSpacing;

                    g.DrawString("Net To Pay :  " + reportNetToPay, boldFont, textBrush, x, y);
                    previewBuilder.AppendLine("Net To Pay :  " + reportNetToPay);
                    y += lineSpacing;

                    // Barcode
                    y += (targetHeight + barcodeTextTopSpacing);

                    previewBuilder.AppendLine(barcodeText);
                }
                else if (isCounterSale)
                {
                    // The counter-sale header always says BraleTra, whatever the isGolden setting.
                    g.DrawString("BraleTra: ", boldFont, textBrush, x, y);
                    previewBuilder.AppendLine("BraleTra : ");
                    y += lineSpacing;

                    g.DrawString("Counter Sale", regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Counter Sale");
                    y += lineSpacing;

                    g.DrawString(reportFromDate + " TO " + reportToDate, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine(reportFromDate + " TO " + reportToDate);
                    y += lineSpacing;

                    g.DrawString("===========================", regularFont, textBrush, x, y);
                    y += lineSpacing;

                    g.DrawString("Play : " + reportPlay, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Play : " + reportPlay);
                    y += lineSpacing;

                    g.DrawString("Win : " + reportWin, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Win : " + reportWin);
                    y += lineSpacing;

                    g.DrawString("===========================", regularFont, textBrush, x, y);
                    y += lineSpacing;

                    g.DrawString("OutStanding :  " + outStanding, boldFont, textBrush, x, y);
                    previewBuilder.AppendLine("OutStanding :  " + outStanding);
                    y += lineSpacing;

                    // Barcode
                    y += (targetHeight + barcodeTextTopSpacing);

                    previewBuilder.AppendLine(barcodeText);
                }
                else
                {
                    // Ticket layout: header fields, then only the items whose points are above
                    // zero, then the barcode image and its text.
                    g.DrawString("Game Name: " + gameName, boldFont, textBrush, x, y);
                    previewBuilder.AppendLine("Game Name: " + gameName);
                    y += lineSpacing;

                    g.DrawString("Terminal: " + terminal, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Terminal: " + terminal);
                    y += lineSpacing;

                    g.DrawString("Game ID: " + gameId, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Game ID: " + gameId);
                    y += lineSpacing;

                    g.DrawString("Date: " + currentDate, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Date: " + currentDate);
                    y += lineSpacing;

                    g.DrawString("Ticket Time: " + ticketTime, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Ticket Time: " + ticketTime);
                    y += lineSpacing;

                    g.DrawString("Draw Time: " + drawTime, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Draw Time: " + drawTime);
                    y += lineSpacing;

                    g.DrawString("Total Point: " + totalPoint, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Total Point: " + totalPoint);
                    y += lineSpacing;

                    g.DrawString("Ticket ID: " + ticketId, regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("Ticket ID: " + ticketId);
                    y += lineSpacing;

                    // Adds 10 extra units above the dashed rule, on top of the normal line step.
                    y += 10;
                    g.DrawString("------------------------", regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("------------------------");
                    y += lineSpacing;

                    g.DrawString("Item  Point  Item  Point", boldFont, textBrush, x, y);
                    previewBuilder.AppendLine("Item  Point  Item  Point");
                    y += lineSpacing;

                    // Collects (item, points) pairs row by row, left pair before right, skipping
                    // values that are zero, negative or not integers. If only items 2, 5 and 9
                    // hold 10, 20 and 30 points, the list is [(2,10), (5,20), (9,30)].
                    List<(string, string)> validItems = new List<(string, string)>();

                    for (int i = 0; i < ticketItems.GetLength(0); i++)
                    {
                        if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                        {
                            validItems.Add((ticketItems[i, 0], ticketItems[i, 1]));
                        }

                        if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                        {
                            validItems.Add((ticketItems[i, 2], ticketItems[i, 3]));
                        }
                    }

                    // Prints the kept pairs two per line in list order, so the printed columns no
                    // longer follow the grid: in the example above, line one holds items 2 and 5
                    // and line two holds item 9 alone. Each field is left-aligned in 5 characters,
                    // with two spaces between fields.
                    for (int i = 0; i < validItems.Count; i += 2)
                    {
                        // An odd count leaves the last pair alone on its line.
                        if (i + 1 < validItems.Count)
                        {
                            string line = $"{validItems[i].Item1,-5}  {validItems[i].Item2,-5}  {validItems[i + 1].Item1,-5}  {validItems[i + 1].Item2,-5}";
                            g.DrawString(line, regularFont, textBrush, x, y);
                            previewBuilder.AppendLine(line);
                        }
                        else
                        {
                            string line = $"{validItems[i].Item1,-5}  {validItems[i].Item2,-5}";
                            g.DrawString(line, regularFont, textBrush, x, y);
                            previewBuilder.AppendLine(line);
                        }
                        y += lineSpacing;
                    }

                    y += 10;
                    g.DrawString("------------------------", regularFont, textBrush, x, y);
                    previewBuilder.AppendLine("------------------------");
                    y += lineSpacing;

                    // Barcode
                    using (Image barcodeImage = Image.FromFile(filePath))
                    {
                        // The PNG is stretched to targetWidth x targetHeight at leftOffset and the
                        // current y; the using block disposes the Image, which releases the file
                        // that FromFile keeps open.
                        Rectangle destRect = new Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                        g.DrawImage(barcodeImage, destRect);
                    }
                    // The readable code sits barcodeTextTopSpacing below the image; a null
                    // barcodeText is drawn as an empty string.
                    y += targetHeight + barcodeTextTopSpacing;
                    g.DrawString(barcodeText ?? "", barcodeTextFont, textBrush, barcodeTextLeftOffset, y);
                    previewBuilder.AppendLine(barcodeText);
                }

                Debug.LogError("Printed Ticket Preview:\n" + previewBuilder.ToString());
            };

            // Print runs the handler synchronously. Any exception, such as one raised when no
            // printer is installed, is caught and logged, and the method returns normally either
            // way.
            try
            {
                pd.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Zeroes the twelve totals without calling UpdateTicketItems, so the grid keeps its old
        /// text until it is next rebuilt.
        /// </summary>
        public void ResetBetValues()
        {
            m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = 0;
            m_BetValue5 = m_BetValue6 = m_BetValue7 = m_BetValue8 = 0;
            m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;

        }

        /// <summary>
        /// Print report summary directly
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Print report directly using Windows printer system
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // Log the report preview
            ShowReportPreview(summaryData);

            // The report has its own font size, offsets and spacing. Two title lines are followed
            // by nine label rows padded to reportLabelWidth.
            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) => {
                Graphics g = args.Graphics;
                Font reportFont = new Font("Consolas", reportFontSize, FontStyle.Regular);
                Font boldFont = new Font("Consolas", reportFontSize, FontStyle.Bold);
                Brush brush = Brushes.Black;
                float x = reportLeftOffset;
                float y = reportTopOffset;
                float lineSpacing = reportLineSpacing;

                g.DrawString("For Amusement Only", boldFont, brush, x, y);
                // The title lines move down a double step, which leaves a blank line under each.
                y += lineSpacing * 2;

                g.DrawString("Dream Casino", boldFont, brush, x, y);
                y += lineSpacing * 2;

                int labelWidth = reportLabelWidth;

                // The game name comes from this component and is set in Start; every other row
                // reads summaryData.
                g.DrawString("Game Name".PadRight(labelWidth) + ": " + gameName, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Retailer Name".PadRight(labelWidth) + ": " + summaryData.retailerName, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("From Date".PadRight(labelWidth) + ": " + summaryData.fromDate, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("To Date".PadRight(labelWidth) + ": " + summaryData.toDate, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Sale Point".PadRight(labelWidth) + ": " + summaryData.salePoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Win Point".PadRight(labelWidth) + ": " + summaryData.winPoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Claim Point".PadRight(labelWidth) + ": " + summaryData.claimPoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Commi Point".PadRight(labelWidth) + ": " + summaryData.commiPoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("NTP Point".PadRight(labelWidth) + ": " + summaryData.ntpPoint, reportFont, brush, x, y);
                y += lineSpacing;
            };

            try {
                // Success is logged only when Print returns without throwing.
                printDoc.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex) {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Log the report summary preview
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // The verbatim interpolated string keeps its leading spaces and line breaks exactly as
            // they are written in the source.
            Debug.Log($@"
            For Amusement Only

            Dream Casino

            Retailer Name : {summaryData.retailerName}
            From Date : {summaryData.fromDate}
            To Date : {summaryData.toDate}
            Sale Point : {summaryData.salePoint}
            Win Point : {summaryData.winPoint}
            Claim Point : {summaryData.claimPoint}
            Commi Point : {summaryData.commiPoint}
            NTP Point : {summaryData.ntpPoint}
            ");
        }
    }
}
