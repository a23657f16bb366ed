/*
 * Turns the current ticket state into one printed page. PrintTicket copies the login name from
 * PlayerPrefs and barcodeText into the header fields. GenerateAndPrintBarcode then renders
 * barcodeText as a CODE_128 texture, writes it as a PNG to disk, and hands that path to one of two
 * page handlers, which read the image back from the file. Both handlers take their card rows from
 * ticketItems, which only UpdateTicketItems fills in this class, so stakes changed after its last
 * call do not appear. Each handler zeroes the sixteen stake fields once its page is drawn. The
 * report printers share nothing with the ticket path beyond the report* layout fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using System.Linq;
using Button = UnityEngine.UI.Button;
using Graphics = System.Drawing.Graphics;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using LuckyCards16;
using LuckyCards12;
using LuckyCards12_LanvoNo;

/// <summary>
/// Prints game tickets and report summaries on the default Windows printer. A ticket is either the
/// icon-table layout (PrintDirectly) or the grouped-strip LanvoNo layout
/// (PrintNewLanvoNoTicket), chosen by isNewLanvoNoTicket. Card stakes live in the sixteen int
/// fields and are copied into ticketItems by UpdateTicketItems before printing.
/// </summary>
public class BarcodeGenerator : MonoBehaviour
{

    /// <summary>
    /// Encoded into the barcode, printed as text under it, copied into ticketId by PrintTicket, and
    /// embedded in the saved PNG file name, so it must only hold characters that are valid in a
    /// Windows file name.
    /// </summary>
    [Header("Barcode Data")]
    public string barcodeText = "1234567890";

    [Header("Barcode Print Settings")]
    public int targetWidth = 280;
    public int targetHeight = 60;
    /// <summary>
    /// Used as the X of the barcode image in PrintDirectly, independently of textLeftOffset.
    /// </summary>
    public int leftOffset = 50;
    public int topOffset = 30;
    /// <summary>
    /// When assigned and switched off, PrintTicket prints nothing but still clears the stakes; when
    /// left unassigned, every call prints.
    /// </summary>
    public Toggle m_PrintToggle;

    [Header("Text Print Settings")]
    public int textLeftOffset = 50;
    public int textTopOffset = 30;
    /// <summary>
    /// Point size shared by the regular, bold and barcode-text fonts of the icon-table layout.
    /// </summary>
    public int textFontSize = 14;
    public float textLineSpacing = 20f;

    [Header("Ticket Info")]
    public string gameName = "Lucky Card 12";
    public string terminal = "terminal01";
    /// <summary>
    /// Printed as "Game ID" on the icon-table layout and as "Hand Id" on the LanvoNo layout.
    /// </summary>
    public string gameId = "8S8FZ5CDJEOH";
    /// <summary>
    /// Filled once in Start as dd/MM/yyyy and printed only by the icon-table layout; it is not
    /// refreshed per ticket.
    /// </summary>
    public string currentDate = "";
    
    /// <summary>
    /// Y start of the LanvoNo and Card16 report pages; the plain report uses a fixed 50 instead.
    /// </summary>
    public int reportTopOffset = 50;
    [Header("Report Print Settings")]
    public int reportLeftOffset = 0;
    public float reportLineSpacing = 20f;
    public int reportFontSize = 9;
    /// <summary>
    /// Character count each label is padded to with PadRight. The report font is monospaced
    /// Consolas, so the colons line up: "Win Point" (9 chars) gets 7 spaces at a width of 16.
    /// </summary>
    public int reportLabelWidth = 16;
    public string drawTime = "12:02PM";
    /// <summary>
    /// The time and point strings are printed exactly as stored; no formatting or arithmetic is
    /// applied to them here.
    /// </summary>
    public string ticketTime = "12:01:31PM";
    public string totalPoint = "60";
    /// <summary>
    /// Overwritten by PrintTicket with barcodeText before each print, so both layouts show the same
    /// value as the barcode.
    /// </summary>
    public string ticketId = "0529837594";

    [Header("Barcode Text Offset")]
    public int barcodeTextLeftOffset = 50;
    /// <summary>
    /// Gap between the bottom of the barcode image and its text on the icon-table layout.
    /// </summary>
    public int barcodeTextTopSpacing = 5;

    [Header("Card Points")]
    public int AH = 0;
    public int AS = 0;
    public int AD = 0;
    public int AC = 0;

    public int JH = 0;
    public int JS = 0;
    public int JD = 0;
    public int JC = 0;

    public int QH = 0;
    public int QS = 0;
    public int QD = 0;
    public int QC = 0;

    public int KH = 0;
    public int KS = 0;
    public int KD = 0;
    public int KC = 0;

    /// <summary>
    /// True routes GenerateAndPrintBarcode to PrintNewLanvoNoTicket; false routes it to
    /// PrintDirectly.
    /// </summary>
    public bool isNewLanvoNoTicket = false;
    public Button printImageButton;
    /// <summary>
    /// Added to newLanvoNoTextLeftOffset as the X of the "LUCKY CARD TIMER" header line.
    /// </summary>
    public int newLanvoNoLuckyCardLeftOffset = 35;

    // Store card points information
    public string[,] ticketItems = new string[8, 4]; // To store card data

    // LanvoNo Specific Ticket Settings
    [Header("New LanvoNo Text Settings")]
    public int newLanvoNoTextLeftOffset = 20;
    /// <summary>
    /// Y start, text point size and line advance of the LanvoNo layout; the line advance also
    /// spaces each row of card names under a strip.
    /// </summary>
    public int newLanvoNoTextTopOffset = 20;
    public int newLanvoNoTextFontSize = 9;
    public float newLanvoNoTextLineSpacing = 18f;

    [Header("New LanvoNo Header Settings")]
    public int newLanvoNoPSGLeftOffset = 90;
    public int newLanvoNoAmusementLeftOffset = 15;
    public int newLanvoNoTitleFontSize = 12;
    public int newLanvoNoHeaderFontSize = 14;

    [Header("New LanvoNo Barcode Settings")]
    public int newLanvoNoBarcodeLeftOffset = 35;
    public int newLanvoNoBarcodeTopSpacing = 10;
    public int newLanvoNoBarcodeWidth = 220;
    public int newLanvoNoBarcodeHeight = 55;

    [Header("New LanvoNo Black Strip Settings")]
    public int newLanvoNoStripWidth = 250;
    public int newLanvoNoStripHeight = 22;
    public float newLanvoNoStripSpacing = 28f;

    [Header("New LanvoNo Strip Text Settings")]
    public int newLanvoNoPointsLeftOffset = 8;
    public int newLanvoNoQtyLeftOffset = 180;
    public int newLanvoNoStripTextTopOffset = 3;

    [Header("New LanvoNo Footer Settings")]
    public int newLanvoNoFooterSpacing = 25;

    void Start()
    {
        // Captured once when the component starts, so a session running past midnight keeps the
        // earlier date on its tickets.
        currentDate = DateTime.Now.ToString("dd/MM/yyyy");
    }

    public void PrintTicket()
    {
        // The reset here mirrors what the page handlers do after drawing, so a skipped ticket does
        // not carry its stakes over to the next one.
        if (m_PrintToggle != null && !m_PrintToggle.isOn)
        {
            Debug.Log("Print Ticket Toggle is OFF. Skipping print.");
            ResetCardPoints();
            return;
        }
        print("Print Ticket Button Clicked.................");
        // GetString returns an empty string when the key has never been set, so the Terminal line
        // is then printed blank.
        terminal = PlayerPrefs.GetString("username");
        ticketId = barcodeText;  // Use the barcode text as ticket ID
        GenerateAndPrintBarcode(barcodeText);
    }

    // Update card information in ticketItems array
    public void UpdateTicketItems()
    {
        // Each row holds two name/value pairs, with names in columns 0 and 2 and values in columns
        // 1 and 3. Rows 0-1 hold J, 2-3 Q, 4-5 K and 6-7 A. This order fixes the printing order in
        // PrintDirectly and the name order inside each LanvoNo points group.
        ticketItems[0, 0] = "JH"; ticketItems[0, 1] = JH.ToString();
        ticketItems[0, 2] = "JS"; ticketItems[0, 3] = JS.ToString();
        ticketItems[1, 0] = "JD"; ticketItems[1, 1] = JD.ToString();
        ticketItems[1, 2] = "JC"; ticketItems[1, 3] = JC.ToString();

        ticketItems[2, 0] = "QH"; ticketItems[2, 1] = QH.ToString();
        ticketItems[2, 2] = "QS"; ticketItems[2, 3] = QS.ToString();
        ticketItems[3, 0] = "QD"; ticketItems[3, 1] = QD.ToString();
        ticketItems[3, 2] = "QC"; ticketItems[3, 3] = QC.ToString();

        ticketItems[4, 0] = "KH"; ticketItems[4, 1] = KH.ToString();
        ticketItems[4, 2] = "KS"; ticketItems[4, 3] = KS.ToString();
        ticketItems[5, 0] = "KD"; ticketItems[5, 1] = KD.ToString();
        ticketItems[5, 2] = "KC"; ticketItems[5, 3] = KC.ToString();

        ticketItems[6, 0] = "AH"; ticketItems[6, 1] = AH.ToString();
        ticketItems[6, 2] = "AS"; ticketItems[6, 3] = AS.ToString();
        ticketItems[7, 0] = "AD"; ticketItems[7, 1] = AD.ToString();
        ticketItems[7, 2] = "AC"; ticketItems[7, 3] = AC.ToString();
    }

    // Reset card points after printing
    public void ResetCardPoints()
    {
        // Only the int fields are zeroed; ticketItems keeps its old strings until
        // UpdateTicketItems runs again.
        JH = JS = JD = JC = 0;
        QH = QS = QD = QC = 0;
        KH = KS = KD = KC = 0;
        AH = AS = AD = AC = 0;
        Debug.Log("Card points reset to zero.");
    }

    // Method to generate the barcode and print directly
    public void GenerateAndPrintBarcode(string text)
    {
        // The barcode is rendered large and scaled down at print time into targetWidth x
        // targetHeight or the LanvoNo barcode size.
        int width = 512;
        int height = 128;

        Texture2D barcodeTexture = GenerateBarcode(text, width, height);
        // The name depends only on the text, so printing the same barcodeText again overwrites the
        // earlier PNG.
        string fileName = "Barcode_" + text + ".png";
        string filePath = SaveBarcodeToFiles(barcodeTexture, fileName);
        // The texture is released as soon as the PNG is on disk; both layouts load the image from
        // filePath, not from this texture.
        Destroy(barcodeTexture);

        // Choose which print method to use based on new toggle
        if (isNewLanvoNoTicket)
        {
            PrintNewLanvoNoTicket(filePath);
        }
        else
        {
            PrintDirectly(filePath);
        }
    }

    // Method to generate barcode from text
    private Texture2D GenerateBarcode(string text, int width, int height)
    {
        // PureBarcode leaves out ZXing's human-readable line, because each layout draws
        // barcodeText itself. Margin 10 adds a blank quiet zone around the bars inside the 512x128
        // image.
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

        PixelData pixelData = barcodeWriter.Write(text);

        // PixelData carries four bytes per pixel, which matches the RGBA32 layout that
        // LoadRawTextureData expects for a texture of this size.
        Texture2D barcodeTexture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
        barcodeTexture.LoadRawTextureData(pixelData.Pixels);
        // Apply uploads the pixels; EncodeToPNG in SaveBarcodeToFiles reads the texture data set
        // here.
        barcodeTexture.Apply();

        return barcodeTexture;
    }

    // Method to save the barcode to the barcode folder
    private string SaveBarcodeToFiles(Texture2D texture, string fileName)
    {
        // Called from GenerateAndPrintBarcode. It creates a fixed folder on drive C on first use,
        // overwrites any same-named file, and returns the full path that the page handlers load.
        byte[] bytes = texture.EncodeToPNG();

        // Save to your specific directory: C:\TeltaTec_Barcodes
        string saveDirectory = @"C:\TeltaTec_Barcodes";
        if (!Directory.Exists(saveDirectory))
        {
            Directory.CreateDirectory(saveDirectory);
        }

        string savePath = Path.Combine(saveDirectory, fileName);
        File.WriteAllBytes(savePath, bytes);

        Debug.Log("Barcode saved to: " + savePath);
        return savePath;
    }

    // Method to print the barcode directly with all custom text
    private void PrintDirectly(string filePath)
    {
        // A PrintDocument with no printer set targets the default printer. These margins
        // (hundredths of an inch) do not shift drawing, because OriginAtMargins stays false;
        // positions come only from the offset fields.
        PrintDocument printDocument = new PrintDocument();
        printDocument.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

        // Print invokes this handler for a single page, since HasMorePages is never set, so
        // everything on the ticket must fit on one page.
        printDocument.PrintPage += (sender, args) =>
        {
            // Start printing at the specified left offset and top offset
            float startX = textLeftOffset;
            float startY = textTopOffset;
            float lineSpacing = textLineSpacing;  // Use configurable line spacing

            Graphics g = args.Graphics;

            // Use configurable font size for all text
            Font normalFont = new Font("Consolas", textFontSize);
            Font headerFont = new Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
            Font barcodeFont = new Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular);
            Brush textBrush = Brushes.Black;

            // StringBuilder to capture printed text for debug log
            StringBuilder printedText = new StringBuilder();

            // Print game details
            g.DrawString("Game Name: " + gameName, headerFont, textBrush, startX, startY);
            printedText.AppendLine("Game Name: " + gameName);
            startY += lineSpacing;
            g.DrawString("Terminal: " + terminal, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Terminal: " + terminal);
            startY += lineSpacing;
            g.DrawString("Game ID: " + gameId, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Game ID: " + gameId);
            startY += lineSpacing;
            g.DrawString("Date: " + currentDate, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Date: " + currentDate);
            startY += lineSpacing;
            g.DrawString("Ticket Time: " + ticketTime, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Ticket Time: " + ticketTime);
            startY += lineSpacing;
            g.DrawString("Draw Time: " + drawTime, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Draw Time: " + drawTime);
            startY += lineSpacing;
            g.DrawString("Total Point: " + totalPoint, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Total Point: " + totalPoint);
            startY += lineSpacing;
            g.DrawString("Ticket ID: " + ticketId, normalFont, textBrush, startX, startY);
            printedText.AppendLine("Ticket ID: " + ticketId);
            startY += lineSpacing;
            
            // Print separator line
            g.DrawString("------------------------", normalFont, textBrush, startX, startY); 
            printedText.AppendLine("------------------------");
            startY += lineSpacing;
            g.DrawString("Card  Amt  Card  Amt", headerFont, textBrush, startX, startY); 
            printedText.AppendLine("Card  Amt  Card  Amt");
            startY += lineSpacing;

            // Step 1: Filter out non-zero values
            List<(string cardName, string cardAmount)> filteredTickets = new List<(string, string)>();
            for (int i = 0; i < ticketItems.GetLength(0); i++)
            {
                if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                    filteredTickets.Add((ticketItems[i, 0], ticketItems[i, 1]));

                if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                    filteredTickets.Add((ticketItems[i, 2], ticketItems[i, 3]));
            }

            // Step 2: Print in 2-column layout
            int iconSize = 30;
            float col1X = startX;
            float col2X = startX + 80; // right column X offset
            float textOffset = 40;     // space between icon and value

            for (int i = 0; i < filteredTickets.Count; i += 2)
            {
                var (leftName, leftAmount) = filteredTickets[i];
                PrintCardIcon(g, leftName, col1X, startY, iconSize);
                g.DrawString(leftAmount, normalFont, textBrush, col1X + textOffset, startY + 8); // slight vertical adjustment
                if (i + 1 < filteredTickets.Count)
                {
                    var (rightName, rightAmount) = filteredTickets[i + 1];
                    PrintCardIcon(g, rightName, col2X, startY, iconSize);
                    g.DrawString(rightAmount, normalFont, textBrush, col2X + textOffset, startY + 8);
                    printedText.AppendLine($"{leftName}: {leftAmount}  {rightName}: {rightAmount}");
                }
                else
                {
                    printedText.AppendLine($"{leftName}: {leftAmount}");
                }
                // With iconSize 30 each row advances 18, so a 30-high icon reaches 12 units into
                // the space of the row below.
                startY += iconSize - 12; // tighter vertical spacing for miniReport look
            }
            g.DrawString("------------------------", normalFont, textBrush, startX, startY);
            printedText.AppendLine("------------------------");
            startY += lineSpacing;
            // Disposing the Image releases the lock that FromFile keeps on the PNG, so the same
            // barcode file can be overwritten by the next ticket.
            using (System.Drawing.Image barcodeImage = System.Drawing.Image.FromFile(filePath))
            {
                Rectangle destRect = new Rectangle(leftOffset, (int)startY, targetWidth, targetHeight);
                g.DrawImage(barcodeImage, destRect);
            }
            startY += targetHeight + barcodeTextTopSpacing;
            // A null barcodeText is drawn as an empty string.
            g.DrawString(barcodeText ?? "", barcodeFont, textBrush, barcodeTextLeftOffset, startY);
            printedText.AppendLine(barcodeText);

            Debug.LogError("Printed Ticket Preview:\n" + printedText.ToString());

            // Reset card points after printing
            ResetCardPoints();
        };

        try
        {
            printDocument.Print();
        }
        catch (Exception ex)
        {
            Debug.LogError("Printing failed: " + ex.Message);
        }
    }

    // Draws the icon of a card, or its name if the icon cannot be loaded
    private void PrintCardIcon(Graphics g, string cardName, float x, float y, int size)
    {
        // Any exception while loading, encoding, writing or drawing is caught and replaced by the
        // card name in plain text at the same spot, so one bad icon does not stop the ticket.
        try
        {
            // Card image path - assuming in Resources/16TicketCard folder
            string imagePath = "16TicketCard/" + cardName;

            // Load texture from Resources
            Texture2D cardTexture = Resources.Load<Texture2D>(imagePath);

            if (cardTexture == null)
            {
                Debug.LogWarning($"⚠️ Could not load card image: {imagePath}");
                // Fallback - print card name as text
                g.DrawString(cardName, new Font("Consolas", 10, System.Drawing.FontStyle.Bold), Brushes.Black, x, y);
                return;
            }

            // Convert Texture2D to PNG bytes
            byte[] textureBytes = cardTexture.EncodeToPNG();

            // Save temporarily
            string tempPath = Path.Combine(Application.persistentDataPath, "TempCard_" + cardName + ".png");
            File.WriteAllBytes(tempPath, textureBytes);

            // Load the image from file
            using (System.Drawing.Image cardImage = System.Drawing.Image.FromFile(tempPath))
            {
                // Calculate destination rectangle
                Rectangle destRect = new Rectangle((int)x, (int)y, size, size);

                // Draw the image
                g.DrawImage(cardImage, destRect);
            }

            // Clean up temporary file
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("❌ Failed to print card icon " + cardName + ": " + ex.Message);
            // Fallback - print card name as text
            g.DrawString(cardName, new Font("Consolas", 10), Brushes.Black, x, y);
        }
    }

    public void PrintReportSummary(LuckyCards12.InfoPanel.ReportSummaryData summaryData)
    {
        // Forwards to PrintReportDirectly with the LuckyCards12 report type; the other two report
        // entry points follow the same pattern for their own types.
        PrintReportDirectly(summaryData);
    }

    /// <summary>
    /// Logs a text preview, then prints one page with fixed coordinates (start 50,50, 20-unit
    /// lines, 12-point Consolas); none of the report* inspector fields affect this layout.
    /// </summary>
    private void PrintReportDirectly(LuckyCards12.InfoPanel.ReportSummaryData summaryData)
    {
        // Show preview in debug log
        ShowReportPreview(summaryData);

        PrintDocument printDocument = new PrintDocument();
        printDocument.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

        printDocument.PrintPage += (sender, args) =>
        {
            Graphics g = args.Graphics;

            // Define fonts and colors
            Font normalFont = new Font("Consolas", 12, System.Drawing.FontStyle.Regular);
            Font boldFont = new Font("Consolas", 12, System.Drawing.FontStyle.Bold);
            Brush textBrush = Brushes.Black;

            // Start printing position
            float startX = 50; // Left margin
            float startY = 50; // Top margin
            float lineSpacing = 20;

            // Header text
            g.DrawString("For Amusement Only", boldFont, textBrush, startX + 50, startY);
            startY += lineSpacing * 2;

            g.DrawString("Sample Arcade", boldFont, textBrush, startX + 80, startY);
            startY += lineSpacing * 2;

            // Report data
            g.DrawString("Retailer Name : " + summaryData.retailerName, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("From Date : " + summaryData.fromDate, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("To Date : " + summaryData.toDate, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Sale Point : " + summaryData.salePoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Win Point : " + summaryData.winPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Claim Point : " + summaryData.claimPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Commi Point : " + summaryData.commiPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("NTP Point : " + summaryData.ntpPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

        };

        try
        {
            printDocument.Print();
            Debug.Log("Report summary printed successfully");
        }
        catch (Exception ex)
        {
            Debug.LogError("Report printing failed: " + ex.Message);
        }
    }

    private void ShowReportPreview(LuckyCards12.InfoPanel.ReportSummaryData summaryData)
    {
        // The verbatim interpolated string keeps its line breaks and leading indentation, so the
        // logged preview includes those spaces.
        Debug.Log($@"
            For Amusement Only

            Sample Arcade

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
    public void PrintReportSummary_LanvoNo(LuckyCards12_LanvoNo.InfoPanel.ReportSummaryData summaryData)
    {
        PrintReportDirectly_LanvoNo(summaryData);
    }

    /// <summary>
    /// Uses reportLeftOffset, reportTopOffset, reportLineSpacing and reportFontSize, and pads each
    /// label to reportLabelWidth so the colons align in the monospaced font. A Game Name line is
    /// printed first.
    /// </summary>
    private void PrintReportDirectly_LanvoNo(LuckyCards12_LanvoNo.InfoPanel.ReportSummaryData summaryData)
    {
        // Show preview in debug log
        ShowReportPreview_LanvoNo(summaryData);

        PrintDocument printDocument = new PrintDocument();
        printDocument.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

        printDocument.PrintPage += (sender, args) =>
        {
            Graphics g = args.Graphics;

            // Define fonts and colors
            Font normalFont = new Font("Consolas", reportFontSize, System.Drawing.FontStyle.Regular);
            Font boldFont = new Font("Consolas", reportFontSize, System.Drawing.FontStyle.Bold);
            Brush textBrush = Brushes.Black;

            // Start printing position (configurable from inspector)
            float startX = reportLeftOffset;
            float startY = reportTopOffset;
            float lineSpacing = reportLineSpacing;
            int labelWidth = reportLabelWidth;

            // Header text
            g.DrawString("For Amusement Only", boldFont, textBrush, startX, startY);
            startY += lineSpacing * 2;

            g.DrawString("Sample Arcade", boldFont, textBrush, startX, startY);
            startY += lineSpacing * 2;

            // Report data
            g.DrawString("Game Name".PadRight(labelWidth) + ": Lucky Cards 12 - LanvoNo", normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Retailer Name".PadRight(labelWidth) + ": " + summaryData.retailerName, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("From Date".PadRight(labelWidth) + ": " + summaryData.fromDate, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("To Date".PadRight(labelWidth) + ": " + summaryData.toDate, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Sale Point".PadRight(labelWidth) + ": " + summaryData.salePoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Win Point".PadRight(labelWidth) + ": " + summaryData.winPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Claim Point".PadRight(labelWidth) + ": " + summaryData.claimPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Commi Point".PadRight(labelWidth) + ": " + summaryData.commiPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("NTP Point".PadRight(labelWidth) + ": " + summaryData.ntpPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

        };

        try
        {
            printDocument.Print();
            Debug.Log("Report summary printed successfully");
        }
        catch (Exception ex)
        {
            Debug.LogError("Report printing failed: " + ex.Message);
        }
    }

    private void ShowReportPreview_LanvoNo(LuckyCards12_LanvoNo.InfoPanel.ReportSummaryData summaryData)
    {
        // The logged preview has no Game Name line and no padding, so it does not match the
        // printed page exactly.
        Debug.Log($@"
            For Amusement Only

            Sample Arcade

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

    public void PrintReportSummary_Card16(LuckyCards16.InfoPanel.ReportSummaryData summaryData)
    {
        PrintReportDirectly_Card16(summaryData);
    }

    /// <summary>
    /// Same layout and inspector fields as the LanvoNo report; only the report data type and the
    /// printed game name differ.
    /// </summary>
    private void PrintReportDirectly_Card16(LuckyCards16.InfoPanel.ReportSummaryData summaryData)
    {
        // Show preview in debug log
        ShowReportPreview_Card16(summaryData);

        PrintDocument printDocument = new PrintDocument();
        printDocument.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

        printDocument.PrintPage += (sender, args) =>
        {
            Graphics g = args.Graphics;

            // Define fonts and colors
            Font normalFont = new Font("Consolas", reportFontSize, System.Drawing.FontStyle.Regular);
            Font boldFont = new Font("Consolas", reportFontSize, System.Drawing.FontStyle.Bold);
            Brush textBrush = Brushes.Black;

            // Start printing position (configurable from inspector)
            float startX = reportLeftOffset;
            float startY = reportTopOffset;
            float lineSpacing = reportLineSpacing;
            int labelWidth = reportLabelWidth;

            // Header text
            g.DrawString("For Amusement Only", boldFont, textBrush, startX, startY);
            startY += lineSpacing * 2;

            g.DrawString("Sample Arcade", boldFont, textBrush, startX, startY);
            startY += lineSpacing * 2;

            // Report data
            g.DrawString("Game Name".PadRight(labelWidth) + ": Lucky Cards 16", normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Retailer Name".PadRight(labelWidth) + ": " + summaryData.retailerName, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("From Date".PadRight(labelWidth) + ": " + summaryData.fromDate, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("To Date".PadRight(labelWidth) + ": " + summaryData.toDate, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Sale Point".PadRight(labelWidth) + ": " + summaryData.salePoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Win Point".PadRight(labelWidth) + ": " + summaryData.winPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Claim Point".PadRight(labelWidth) + ": " + summaryData.claimPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("Commi Point".PadRight(labelWidth) + ": " + summaryData.commiPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

            g.DrawString("NTP Point".PadRight(labelWidth) + ": " + summaryData.ntpPoint, normalFont, textBrush, startX, startY);
            startY += lineSpacing;

        };

        try
        {
            printDocument.Print();
            Debug.Log("Report summary printed successfully");
        }
        catch (Exception ex)
        {
            Debug.LogError("Report printing failed: " + ex.Message);
        }
    }

    private void ShowReportPreview_Card16(LuckyCards16.InfoPanel.ReportSummaryData summaryData)
    {
        Debug.Log($@"
            For Amusement Only

            Sample Arcade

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

    /// <summary>
    /// Round-trips one Resources texture through a PNG in persistentDataPath and prints it at 0,0
    /// scaled into 30x30; the temporary file is left in place.
    /// </summary>
    void TestImagePrint()
    {
        string testPath = @"16TicketCard/JC";
        Texture2D imageTexture = Resources.Load<Texture2D>(testPath);
        if (imageTexture == null)
        {
            Debug.LogError("❌ Could not load texture from Resources: " + testPath);
            return;
        }

        byte[] bytes = imageTexture.EncodeToPNG();
        string tempPath = Path.Combine(Application.persistentDataPath, "TempPrint.png");
        File.WriteAllBytes(tempPath, bytes);

        // Call your image print method
        PrintImageFromPath(tempPath, 0, 0, 30, 30);
    }
    /// <summary>
    /// Prints one image file on its own page. The image is scaled by the smaller of the two width
    /// and height ratios so it keeps its shape.
    /// </summary>
    public void PrintImageFromPath(string imagePath, int offsetX = 50, int offsetY = 50, int maxWidth = 300, int maxHeight = 300)
    {
        // A null, empty or missing path is logged and returns before any print job is created.
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
        {
            Debug.LogError("❌ Image file not found: " + imagePath);
            return;
        }

        try
        {
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(imagePath))
            {
                // Calculate scaled size while maintaining aspect ratio
                float scale = Math.Min((float)maxWidth / img.Width, (float)maxHeight / img.Height);
                int drawWidth = (int)(img.Width * scale);
                int drawHeight = (int)(img.Height * scale);

                // Image preview for console
                Debug.Log($@"
                    🖼️  Print Image Preview
                    ------------------------------
                    File: {Path.GetFileName(imagePath)}
                    Full Path: {imagePath}
                    Original Size: {img.Width} x {img.Height}
                    Scaled To: {drawWidth} x {drawHeight}
                    Print Offset: ({offsetX}, {offsetY})
                    ------------------------------
                    ");

                PrintDocument printDoc = new PrintDocument
                {
                    DefaultPageSettings = { Margins = new Margins(20, 20, 20, 20) }
                };

                // The handler draws img, which is disposed at the end of the using block. Print
                // runs the handler before returning, so the Print call must stay inside that
                // block.
                printDoc.PrintPage += (sender, args) =>
                {
                    Graphics g = args.Graphics;
                    Rectangle destRect = new Rectangle(offsetX, offsetY, drawWidth, drawHeight);
                    g.DrawImage(img, destRect);
                };

                printDoc.Print();
                Debug.Log("✅ Successfully printed image: " + Path.GetFileName(imagePath));
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("❌ Image printing failed: " + ex.Message);
        }
    }

    // LanvoNo ticket layout
    private void PrintNewLanvoNoTicket(string filePath)
    {
        // The 10-unit margins, like those in PrintDirectly, do not move the drawing origin. The
        // layout runs top to bottom, with currentY carrying the running position through the
        // header, the points strips, the barcode and the footer.
        PrintDocument printDocument = new PrintDocument();
        printDocument.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10);

        printDocument.PrintPage += (sender, args) =>
        {
            StringBuilder debugText = new StringBuilder();
            Graphics g = args.Graphics;

            // Fonts - use configurable sizes
            Font titleFont = new Font("Arial", newLanvoNoTitleFontSize, FontStyle.Bold);
            Font headerFont = new Font("Arial", newLanvoNoHeaderFontSize, FontStyle.Bold);
            Font normalFont = new Font("Arial", newLanvoNoTextFontSize, FontStyle.Regular);
            Font boldFont = new Font("Arial", newLanvoNoTextFontSize, FontStyle.Bold);

            // Text starting positions (configurable)
            float currentX = newLanvoNoTextLeftOffset;
            float currentY = newLanvoNoTextTopOffset;
            float lineSpacing = newLanvoNoTextLineSpacing;

            // =======================
            // 1. HEADER SECTION
            // =======================

            // "PSG" in larger font with offset
            g.DrawString("PSG", titleFont, Brushes.Black, currentX + newLanvoNoPSGLeftOffset, currentY);
            currentY += lineSpacing;

            // "(For Amusement Purpose Only)" with offset
            g.DrawString("(For Amusement Purpose Only)", normalFont, Brushes.Black, currentX + newLanvoNoAmusementLeftOffset, currentY);
            currentY += lineSpacing;

            // "LUCKY CARD TIMER" with offset
            g.DrawString("LUCKY CARD TIMER", headerFont, Brushes.Black, currentX + newLanvoNoLuckyCardLeftOffset, currentY);
            currentY += lineSpacing * 2;

            // =======================
            // 2. TERMINAL INFO
            // =======================

            g.DrawString($"Terminal: {terminal}", normalFont, Brushes.Black, currentX, currentY);
            currentY += lineSpacing;

            g.DrawString($"Hand Id: {gameId}", normalFont, Brushes.Black, currentX, currentY);
            currentY += lineSpacing;

            g.DrawString($"Draw Id: {ticketId}", normalFont, Brushes.Black, currentX, currentY);
            currentY += lineSpacing;

            g.DrawString($"Draw Time: {drawTime}", normalFont, Brushes.Black, currentX, currentY);
            currentY += lineSpacing;

            g.DrawString($"Ticket Time: {ticketTime}", normalFont, Brushes.Black, currentX, currentY);
            currentY += lineSpacing;

            g.DrawString($"Total Points: {totalPoint}", boldFont, Brushes.Black, currentX, currentY);
            // A fixed 25 is used here instead of lineSpacing, leaving a gap before the first
            // strip.
            currentY += 25;

            // =======================
            // 3. COMBOS BY POINTS
            // =======================

            // - Filter cards by points
            var pointsGroups = new Dictionary<int, List<string>>();

            for (int i = 0; i < ticketItems.GetLength(0); i++)
            {
                if (int.TryParse(ticketItems[i, 1], out int pointsLeft) && pointsLeft > 0)
                {
                    if (!pointsGroups.ContainsKey(pointsLeft))
                        pointsGroups[pointsLeft] = new List<string>();
                    pointsGroups[pointsLeft].Add(ticketItems[i, 0]);
                }

                if (int.TryParse(ticketItems[i, 3], out int pointsRight) && pointsRight > 0)
                {
                    if (!pointsGroups.ContainsKey(pointsRight))
                        pointsGroups[pointsRight] = new List<string>();
                    pointsGroups[pointsRight].Add(ticketItems[i, 2]);
                }
            }

            // Print each points group - BLACK BOX WITH WHITE TEXT
            foreach (var group in pointsGroups.OrderByDescending(g => g.Key))
            {
                // Draw black rectangle for points strip
                g.FillRectangle(Brushes.Black, currentX, currentY, newLanvoNoStripWidth, newLanvoNoStripHeight);

                // Points and quantity in white text - with separate adjustments
                g.DrawString($"Points: {group.Key}", boldFont, Brushes.White,
                    new PointF(currentX + newLanvoNoPointsLeftOffset, currentY + newLanvoNoStripTextTopOffset));
                g.DrawString($"Qty: {group.Value.Count}", boldFont, Brushes.White,
                    new PointF(currentX + newLanvoNoQtyLeftOffset, currentY + newLanvoNoStripTextTopOffset));
                // The card-name lines start below the strip. Keep newLanvoNoStripSpacing at
                // least newLanvoNoStripHeight or the black box covers the first line.
                currentY += newLanvoNoStripSpacing;

                // Cards list - 8 per line with smart compression
                var cardsToDisplay = new List<string>(group.Value);

                // Check if all 4 suits of a rank are present and compress to "All {Rank}"
                CompressGroup(cardsToDisplay, new[] { "JH", "JS", "JD", "JC" }, "All J");
                CompressGroup(cardsToDisplay, new[] { "QH", "QS", "QD", "QC" }, "All Q");
                CompressGroup(cardsToDisplay, new[] { "KH", "KS", "KD", "KC" }, "All K");
                CompressGroup(cardsToDisplay, new[] { "AH", "AS", "AD", "AC" }, "All A");

                // Check for complete suits and compress to "All {Suit}"
                CompressGroup(cardsToDisplay, new[] { "JH", "QH", "KH", "AH" }, "All H");
                CompressGroup(cardsToDisplay, new[] { "JS", "QS", "KS", "AS" }, "All S");
                CompressGroup(cardsToDisplay, new[] { "JD", "QD", "KD", "AD" }, "All D");
                CompressGroup(cardsToDisplay, new[] { "JC", "QC", "KC", "AC" }, "All C");

                Debug.Log("--------------------------------");
                Debug.Log($"Points: {group.Key}    Qty: {group.Value.Count}");

                // The list is cut into lines of at most 8 entries. For 11 entries, take is 8 and
                // then 3. The same chunking is repeated below for the debug text and for the
                // printed lines.
                for (int i = 0; i < cardsToDisplay.Count; i += 8)
                {
                    int take = Math.Min(8, cardsToDisplay.Count - i);
                    Debug.Log(string.Join(", ", cardsToDisplay.GetRange(i, take)));
                }

                debugText.AppendLine("--------------------------------");
                debugText.AppendLine($"Points: {group.Key}    Qty: {group.Value.Count}");

                for (int i = 0; i < cardsToDisplay.Count; i += 8)
                {
                    int take = Math.Min(8, cardsToDisplay.Count - i);
                    string line = string.Join(", ", cardsToDisplay.GetRange(i, take));
                    debugText.AppendLine(line);
                }

                for (int i = 0; i < cardsToDisplay.Count; i += 8)
                {
                    int take = Math.Min(8, cardsToDisplay.Count - i);
                    string line = string.Join(", ", cardsToDisplay.GetRange(i, take));
                    // Each line of names starts 2 units right of the strip's left edge and
                    // advances currentY by lineSpacing.
                    g.DrawString(line, normalFont, Brushes.Black, new PointF(currentX + 2, currentY));
                    currentY += lineSpacing;
                }
            }

            // Debug output
            Debug.Log("========== LANVONO TICKET ==========\n\n" + debugText + "\n======================================");

            // =======================
            // 4. BARCODE SECTION
            // =======================

            if (File.Exists(filePath))
            {
                using (System.Drawing.Image barcodeImage = System.Drawing.Image.FromFile(filePath))
                {
                    Rectangle destRect = new Rectangle(newLanvoNoBarcodeLeftOffset, (int)currentY, newLanvoNoBarcodeWidth, newLanvoNoBarcodeHeight);
                    g.DrawImage(barcodeImage, destRect);
                }
            }

            currentY += newLanvoNoBarcodeHeight + newLanvoNoBarcodeTopSpacing;

            // Barcode text below barcode - CENTER ALIGNED with barcode
            string barcodeString = barcodeText;
            SizeF barcodeSize = g.MeasureString(barcodeString, normalFont);
            // Centres the text under the barcode. A width of 220 and a measured text width of 100
            // give X = left + 60; text wider than the barcode starts left of it.
            float barcodeCenterX = newLanvoNoBarcodeLeftOffset + (newLanvoNoBarcodeWidth - barcodeSize.Width) / 2;
            g.DrawString(barcodeString, normalFont, Brushes.Black, new PointF(barcodeCenterX, currentY));
            currentY += newLanvoNoFooterSpacing;

            // =======================
            // 5. FOOTER MESSAGES
            // =======================

            g.DrawString("** Ticket not for sale **", normalFont, Brushes.Black, new PointF(currentX + 25, currentY));
            currentY += lineSpacing;

            g.DrawString("** Duplicate Ticket **", normalFont, Brushes.Black, new PointF(currentX + 30, currentY));
            // As in PrintDirectly, the stakes are cleared only once this page handler has run.
            ResetCardPoints();
        };

        try
        {
            printDocument.Print();
        }
        catch (Exception ex)
        {
            Debug.LogError("Printing failed: " + ex.Message);
        }
    }

    // Helper method to compress cards into a single entry if all required cards are present
    private void CompressGroup(List<string> cards, string[] groupCards, string groupName)
    {
        // All four names must be present. They are then removed and a single label is appended at
        // the end of the list, so merged labels print after any unmerged names.
        if (groupCards.All(card => cards.Contains(card)))
        {
            foreach (var card in groupCards)
                cards.Remove(card);
            cards.Add(groupName);
        }
    }
}
