/*
 * Builds and prints a betting ticket. PrintTicket turns barcodeText into a CODE_128 image through
 * ZXing and writes it as a PNG to a fixed folder on drive C. It then sends one page to the default
 * printer through System.Drawing. The page handler draws the header fields, the nonzero card
 * amounts from ticketItems with icons loaded from Resources, and the barcode read back from that
 * PNG, then zeroes the card point fields. ticketItems is filled only by UpdateTicketItems, so the
 * current points appear on the ticket only if that has run since they changed. The class can also
 * print a report summary and any image file.
 */
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System;
using System.Collections.Generic;
using static LuckyCards12.InfoPanel;
using Graphics = System.Drawing.Graphics;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;

public class BarcodeGenerator_Lucky12 : MonoBehaviour
{
    [Header("Barcode Data")]
    public string barcodeText = "1234567890";

    [Header("Barcode Print Settings")]
    public int targetWidth = 280;  // Resized width for barcode
    public int targetHeight = 60;  // Resized height for barcode
    public int leftOffset = 50;    // Horizontal position
    public int topOffset = 30;     // Vertical position for barcode

    [Header("Text Print Settings")]
    public int textLeftOffset = 50;
    public int textTopOffset = 30;
    public int textFontSize = 14;
    public float textLineSpacing = 20f;

    [Header("Ticket Info")]
    public string gameName = "Lucky Card 12";
    public string terminal = "demo01";
    public string gameId = "8S8FZ5CDJEOH";
    public string currentDate = "";
    public string drawTime = "12:02PM";
    public string ticketTime = "12:01:31PM";
    public string totalPoint = "60";
    public string ticketId = "0529837594";

    [Header("Barcode Text Offset")]
    public int barcodeTextLeftOffset = 50;
    public int barcodeTextTopSpacing = 5;  // Height below the barcode image

    [Header("Card Points")]
    public int JH;
    public int JS;
    public int JD;
    public int JC;
    public int QH;
    public int QS;
    public int QD;
    public int QC;
    public int KH;
    public int KS;
    public int KD;
    public int KC;

    /// <summary>
    /// Eight rows by four columns, where each row holds two cards as name, amount, name, amount.
    /// UpdateTicketItems fills rows 0 to 5 only, so rows 6 and 7 stay null. The print loop skips
    /// those rows because int.TryParse fails on null.
    /// </summary>
    public string[,] ticketItems = new string[8, 4]; // Stores card names & amounts (2 columns)


    [Header("Report Print Settings")]
    public int reportLeftOffset;
    public int reportTopOffset = 50;
    public float reportLineSpacing = 20f;
    public int reportFontSize = 9;

    /// <summary>
    /// Column width the report labels are padded to. With the monospaced Consolas font this lines
    /// up the colons: at the default 16, "Sale Point" (10 characters) gets 6 spaces.
    /// </summary>
    public int reportLabelWidth = 16;
    public void Start()
    {

        // Set once when the component starts, in day/month/year form; every later print reuses
        // this value.
        currentDate = DateTime.Now.ToString("dd/MM/yyyy");

    }

    public void PrintTicket()
    {
        print("Print Ticket Button Clicked.................");
        // GetString returns an empty string when no username is stored, so the terminal line then
        // prints empty.
        terminal = PlayerPrefs.GetString("username");
        ticketId = barcodeText; // Use barcode text as ticket ID
        GenerateAndPrintBarcode(barcodeText);
    }

    public void UpdateTicketItems()
    {
        // The fill order here, row by row with the left card first, is the order in which the
        // print loop lists the nonzero cards.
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


    }

    public void ResetCardPoints()
    {
        // Only the twelve int fields are cleared. ticketItems keeps its strings until
        // UpdateTicketItems copies the fields again.
        JH = JS = JD = JC = 0;
        QH = QS = QD = QC = 0;
        KH = KS = KD = KC = 0;

        Debug.Log("Card points reset to zero.");
    }

    public void GenerateAndPrintBarcode(string text)
    {
        // Size requested from ZXing. The PNG is scaled onto paper later at targetWidth by
        // targetHeight.
        int width = 512;  // Maximum barcode width
        int height = 128; // Maximum barcode height

        // Generate the barcode texture
        Texture2D barcodeTexture = GenerateBarcode(text, width, height);

        // Define file name and save
        string fileName = "Barcode_" + text + ".png";
        // PrintDirectly reads the PNG back from disk, so the texture is no longer needed. Destroy
        // frees its native memory now instead of waiting for an asset unload. The file name
        // contains the text, so printing the same text again overwrites the same file.
        string savedPath = SaveBarcodeToFiles(barcodeTexture, fileName);
        Destroy(barcodeTexture);

        // Print the saved barcode image
        PrintDirectly(savedPath);

    }

    /// <summary>
    /// Renders text as CODE_128 into raw pixel data and copies it into a new Texture2D. PureBarcode
    /// leaves out the human-readable digits, which PrintDirectly draws itself under the image. The
    /// margin of 10 adds quiet space on each side.
    /// </summary>
    private Texture2D GenerateBarcode(string text, int width, int height)
    {
        var writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.CODE_128,  // Using CODE_128 barcode
            Options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 10,  // Adjust margin as needed
                PureBarcode = true  // Ensures no text is generated on barcode
            }
        };

        PixelData pixelData = writer.Write(text);

        // Convert the pixel data into a Unity Texture2D
        Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
        // RGBA32 matches ZXing's four bytes per pixel, so the raw buffer loads without conversion.
        texture.LoadRawTextureData(pixelData.Pixels);
        texture.Apply();

        return texture;
    }

    private string SaveBarcodeToFiles(Texture2D texture, string fileName)
    {
        // Writes the PNG into a fixed folder on drive C, creating the folder on first use, and
        // returns the full path. WriteAllBytes replaces any existing file of that name.
        byte[] pngData = texture.EncodeToPNG();

        // Save to disk
        string diskFolderPath = @"C:\TeltaTec_Barcodes";
        if (!Directory.Exists(diskFolderPath))
        {
            Directory.CreateDirectory(diskFolderPath);
        }

        string diskFilePath = Path.Combine(diskFolderPath, fileName);
        File.WriteAllBytes(diskFilePath, pngData);

        Debug.Log("Barcode saved to: " + diskFilePath);

        // Return disk file path for printing
        return diskFilePath;
    }

    /// <summary>
    /// Builds a PrintDocument whose PrintPage handler lays out the whole ticket from top to bottom.
    /// It keeps a running y position in contentTopOffset and a text copy of every line for the log.
    /// Print runs the handler before it returns, so the barcode file at filePath must still exist
    /// at that point.
    /// </summary>
    private void PrintDirectly(string filePath)
    {
        PrintDocument printDoc = new PrintDocument();
        printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

        // HasMorePages is never set, so the ticket always prints as a single page.
        printDoc.PrintPage += (sender, args) =>
        {
            float contentLeftOffset = textLeftOffset;
            float contentTopOffset = textTopOffset;
            float lineSpacing = textLineSpacing;

            Graphics g = args.Graphics;
            Font font = new Font("Consolas", textFontSize);
            Font fontBold = new Font("Consolas", textFontSize, FontStyle.Bold);
            Font fontReg = new Font("Consolas", textFontSize, FontStyle.Regular);

            System.Drawing.Brush brush = Brushes.Black;

            // TEXT CONTENT SECTION

            System.Text.StringBuilder ticketPreview = new System.Text.StringBuilder();

            // Each header line is drawn, recorded in ticketPreview, and then moves down one
            // lineSpacing. With the defaults the eight fields sit at y = 30, 50, and so on up to
            // 170.
            g.DrawString("Game Name: " + gameName, fontBold, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Game Name: " + gameName);
            contentTopOffset += lineSpacing;

            g.DrawString("Terminal: " + terminal, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Terminal: " + terminal);
            contentTopOffset += lineSpacing;

            g.DrawString("Game ID: " + gameId, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Game ID: " + gameId);
            contentTopOffset += lineSpacing;

            g.DrawString("Date: " + currentDate, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Date: " + currentDate);
            contentTopOffset += lineSpacing;

            g.DrawString("Ticket Time: " + ticketTime, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Ticket Time: " + ticketTime);
            contentTopOffset += lineSpacing;

            g.DrawString("Draw Time: " + drawTime, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Draw Time: " + drawTime);
            contentTopOffset += lineSpacing;

            g.DrawString("Total Point: " + totalPoint, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Total Point: " + totalPoint);
            contentTopOffset += lineSpacing;

            g.DrawString("Ticket ID: " + ticketId, font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Ticket ID: " + ticketId);
            contentTopOffset += lineSpacing;

            g.DrawString("------------------------", font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("------------------------");
            contentTopOffset += lineSpacing;

            g.DrawString("Card  Amt  Card  Amt", fontBold, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("Card  Amt  Card  Amt");
            contentTopOffset += lineSpacing;

            // ✅ Prepare valid card list (2 per row)
            List<(string name, string value)> validCards = new List<(string, string)>();
            // Collects only cards whose amount parses as a positive integer, row by row with the
            // left column first. Example: JH=10, JD=5, QS=20 and the rest 0 give the list JH, JD,
            // QS.
            for (int i = 0; i < ticketItems.GetLength(0); i++)
            {
                if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                    validCards.Add((ticketItems[i, 0], ticketItems[i, 1]));

                if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                    validCards.Add((ticketItems[i, 2], ticketItems[i, 3]));
            }

            // Two cards fit per printed row, with 30-unit square icons at the left edge and 80
            // units to the right. Each amount is drawn 40 units right of its icon, because
            // lineHeight is used as a horizontal gap here, and 8 units lower.
            int iconSize = 30;
            float col1X = contentLeftOffset;
            float col2X = contentLeftOffset + 80; // Adjust spacing
            float lineHeight = 40f;

            // Walks the list in pairs. With the three-card example the rows are JH beside JD, then
            // QS alone with the right slot empty and only one entry in the preview.
            for (int i = 0; i < validCards.Count; i += 2)
            {
                string leftCard = validCards[i].name;
                string leftValue = validCards[i].value;

                PrintCardIcon(g, leftCard, col1X, contentTopOffset, iconSize);
                g.DrawString(leftValue, font, brush, col1X + lineHeight, contentTopOffset + 8);

                if (i + 1 < validCards.Count)
                {
                    string rightCard = validCards[i + 1].name;
                    string rightValue = validCards[i + 1].value;

                    PrintCardIcon(g, rightCard, col2X, contentTopOffset, iconSize);
                    g.DrawString(rightValue, font, brush, col2X + lineHeight, contentTopOffset + 8);

                    ticketPreview.AppendLine($"{leftCard}: {leftValue}  {rightCard}: {rightValue}");
                }
                else
                {
                    ticketPreview.AppendLine($"{leftCard}: {leftValue}");
                }
                // Each card row advances 30 + (-12) = 18 units.
                contentTopOffset += iconSize+-12;
            }

            g.DrawString("------------------------", font, brush, contentLeftOffset, contentTopOffset);
            ticketPreview.AppendLine("------------------------");
            contentTopOffset += lineSpacing;


            // BARCODE SECTION

            using (System.Drawing.Image barcodeImage = System.Drawing.Image.FromFile(filePath))
            {
                // The barcode's left edge comes from leftOffset rather than the text column, and
                // its top is wherever the card rows ended. The PNG is stretched to targetWidth by
                // targetHeight whatever its own pixel size. The using block releases the file
                // handle once the image is drawn.
                Rectangle destRect = new Rectangle(leftOffset, (int)contentTopOffset, targetWidth, targetHeight);
                g.DrawImage(barcodeImage, destRect);
            }

            // With the defaults, the digits start 60 + 5 = 65 units below the barcode's top. The
            // ?? keeps DrawString from receiving null.
            contentTopOffset += targetHeight + barcodeTextTopSpacing;
            g.DrawString(barcodeText ?? "", fontReg, brush, barcodeTextLeftOffset, contentTopOffset);
            ticketPreview.AppendLine(barcodeText);
            Debug.LogError("Printed Ticket Preview:\n" + ticketPreview.ToString());
            // Runs inside the page callback, so the points are cleared only when a page is
            // actually rendered; a Print call that throws earlier leaves them as they were.
            ResetCardPoints();
        };

        // Printer errors are logged and not rethrown, so callers get no signal that nothing
        // printed.
        try
        {
            printDoc.Print();
        }
        catch (Exception ex)
        {
            Debug.LogError("Printing failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Draws one card's icon at (x, y) in a square of the given size. The Resources texture is
    /// re-encoded to PNG and written to a temp file, because System.Drawing loads the image from a
    /// file here; the file is deleted after drawing. If the texture is missing or any step throws,
    /// the card name is drawn as text instead. EncodeToPNG throws on a texture not marked readable,
    /// which lands in the catch.
    /// </summary>
    private void PrintCardIcon(System.Drawing.Graphics g, string cardName, float x, float y, int size)
    {
        try
        {
            // Resources path
            string resourcePath = "12TicketCard/" + cardName;

            // Load Texture2D from Resources
            Texture2D cardTexture = Resources.Load<Texture2D>(resourcePath);
            if (cardTexture == null)
            {
                Debug.LogWarning("⚠️ Could not load card image: " + resourcePath);
                g.DrawString(cardName, new System.Drawing.Font("Consolas", 10, FontStyle.Bold), System.Drawing.Brushes.Black, x, y);
                return;
            }

            // Convert Texture2D to PNG byte array
            byte[] pngBytes = cardTexture.EncodeToPNG();

            // Save temp PNG to persistent path
            string tempPath = Path.Combine(Application.persistentDataPath, "TempCard_" + cardName + ".png");
            File.WriteAllBytes(tempPath, pngBytes);

            // Load into System.Drawing.Image
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(tempPath))
            {
                Rectangle dest = new Rectangle((int)x, (int)y, size, size);
                g.DrawImage(img, dest);
            }

            // Cleanup
            if (File.Exists(tempPath))
                File.Delete(tempPath);
        }
        catch (Exception ex)
        {
            Debug.LogError("❌ Failed to print card icon " + cardName + ": " + ex.Message);
            g.DrawString(cardName, new System.Drawing.Font("Consolas", 10), System.Drawing.Brushes.Black, x, y);
        }
    }

    /// <summary>
    /// Public entry for the report: the log preview runs first, then a single printed page.
    /// </summary>
    public void PrintReportSummary(ReportSummaryData summaryData)
    {
        PrintReportDirectly(summaryData);
    }

    private void PrintReportDirectly(ReportSummaryData summaryData)
    {
        ShowReportPreview(summaryData);

        PrintDocument printDoc = new PrintDocument();
        printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

        // Lays out two heading lines with double spacing after each, then nine label-and-value
        // rows one lineSpacing apart. The labels are padded to reportLabelWidth so the values
        // align in the monospaced font.
        printDoc.PrintPage += (sender, args) =>
        {
            Graphics g = args.Graphics;
            Font font = new Font("Consolas", reportFontSize, FontStyle.Regular);
            Font fontBold = new Font("Consolas", reportFontSize, FontStyle.Bold);
            System.Drawing.Brush brush = Brushes.Black;

            float leftOffset = this.reportLeftOffset;
            float topOffset = this.reportTopOffset;
            float lineSpacing = this.reportLineSpacing;

            g.DrawString("For Amusement Only", fontBold, brush, leftOffset, topOffset);
            // With the defaults, the headings sit at y = 50 and 90 and the first data row at 130.
            topOffset += lineSpacing * 2;
            g.DrawString("Dream Casino", fontBold, brush, leftOffset, topOffset);
            topOffset += lineSpacing * 2;

            int labelWidth = reportLabelWidth;

            g.DrawString(("Game Name".PadRight(labelWidth) + ": Lukcy 12 Card"), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("Retailer Name".PadRight(labelWidth) + ": " + summaryData.retailerName), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("From Date".PadRight(labelWidth) + ": " + summaryData.fromDate), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("To Date".PadRight(labelWidth) + ": " + summaryData.toDate), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("Sale Point".PadRight(labelWidth) + ": " + summaryData.salePoint), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("Win Point".PadRight(labelWidth) + ": " + summaryData.winPoint), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("Claim Point".PadRight(labelWidth) + ": " + summaryData.claimPoint), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("Commi Point".PadRight(labelWidth) + ": " + summaryData.commiPoint), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
            g.DrawString(("NTP Point".PadRight(labelWidth) + ": " + summaryData.ntpPoint), font, brush, leftOffset, topOffset); topOffset += lineSpacing;
        };

        try
        {
            printDoc.Print();
            Debug.Log("Report summary printed successfully");
        }
        catch (Exception ex)
        {
            Debug.LogError("Report printing failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Writes the report fields to the Unity log. The verbatim string keeps its line breaks and
    /// leading spaces as written.
    /// </summary>
    private void ShowReportPreview(ReportSummaryData summaryData)
    {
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


    /// <summary>
    /// Loads one card texture from Resources, saves it as a PNG in the persistent data folder, and
    /// prints it at offset (0, 0) fitted into 30 by 30.
    /// </summary>
    private void TestImagePrint()
    {
        string resourcePath = "12TicketCard/JC"; // no extension
        Texture2D reportSummaryScreenshot = Resources.Load<Texture2D>(resourcePath);

        if (reportSummaryScreenshot == null)
        {
            Debug.LogError("❌ Could not load texture from Resources: " + resourcePath);
            return;
        }

        // Convert to PNG bytes
        byte[] imageBytes = reportSummaryScreenshot.EncodeToPNG();

        // Save to persistent path
        string tempPath = Path.Combine(Application.persistentDataPath, "TempPrint.png");
        File.WriteAllBytes(tempPath, imageBytes);

        // Print it
        PrintImageFromPath(tempPath, 0, 00, 30, 30);

    }


    /// <summary>
    /// Prints one image file fitted inside maxWidth by maxHeight with its aspect ratio kept.
    /// Example: a 100 by 50 image with the 300 limits gets scale min(3, 6) = 3 and prints at 300 by
    /// 150. Smaller images are enlarged the same way and larger ones shrunk.
    /// </summary>
    public void PrintImageFromPath(string imagePath, int offsetX = 50, int offsetY = 50, int maxWidth = 300, int maxHeight = 300)
    {
        // A null, empty or missing path is logged and nothing is printed.
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
        {
            Debug.LogError("❌ Image file not found: " + imagePath);
            return;
        }

        try
        {
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(imagePath))
            {
                // Scale to fit within maxWidth x maxHeight
                float scale = Math.Min((float)maxWidth / img.Width, (float)maxHeight / img.Height);
                int drawWidth = (int)(img.Width * scale);
                int drawHeight = (int)(img.Height * scale);
                //Preview Data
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

                // Print is called inside the using block and draws before it returns, so img is
                // still open when the PrintPage handler uses it.
                PrintDocument printDoc = new PrintDocument
                {
                    DefaultPageSettings = { Margins = new Margins(20, 20, 20, 20) }
                };

                printDoc.PrintPage += (sender, args) =>
                {
                    Graphics g = args.Graphics;
                    var dest = new Rectangle(offsetX, offsetY, drawWidth, drawHeight);
                    g.DrawImage(img, dest);
                };

                printDoc.Print();
                Debug.Log("✅ Successfully printed image: " + Path.GetFileName(imagePath));
            }
        }
        catch (Exception ex)
        {
            // Covers both a file that System.Drawing cannot load and a failure while printing.
            Debug.LogError("❌ Image printing failed: " + ex.Message);
        }
    }




}
