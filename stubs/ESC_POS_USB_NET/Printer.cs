// Replacement for the ESC-POS-USB-NET library (not served here): each call adds its ESC/POS bytes
// to the document. The printer is a device, so PrintDocument stands in for it by appending the
// document to the file whose path is the printer name.
using ESC_POS_USB_NET.Enums;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace ESC_POS_USB_NET.Printer
{
    public class Printer
    {
        private const byte ESC = 0x1B, GS = 0x1D, LF = 0x0A;
        private readonly string printerName;
        private readonly Encoding encoding;
        private readonly List<byte> document = new List<byte>();

        public Printer(string printerName, string codepage)
        {
            this.printerName = printerName;
            encoding = Encoding.GetEncoding(codepage);
        }

        private void Command(params byte[] bytes)
        {
            document.AddRange(bytes);
        }

        /// <summary>
        /// The text in the printer's code page, then a line feed; null prints an empty line.
        /// </summary>
        public void Append(string value)
        {
            document.AddRange(encoding.GetBytes(value ?? ""));
            NewLine();
        }

        public void InitializePrint() { Command(ESC, (byte)'@'); }
        public void Clear() { document.Clear(); }
        public void AlignLeft() { Command(ESC, (byte)'a', 0); }
        public void AlignCenter() { Command(ESC, (byte)'a', 1); }
        public void BoldMode(PrinterModeState state) { Command(ESC, (byte)'E', (byte)state); }
        public void CondensedMode(PrinterModeState state) { Command(ESC, (byte)'M', (byte)state); }
        public void NormalWidth() { Command(GS, (byte)'!', 0x00); }
        public void DoubleWidth2() { Command(GS, (byte)'!', 0x10); }
        public void DoubleWidth3() { Command(GS, (byte)'!', 0x20); }
        public void NewLine() { Command(LF); }
        public void FullPaperCut() { Command(GS, (byte)'V', 0); }

        public void BoldMode(string value)
        {
            BoldMode(PrinterModeState.On);
            Append(value);
            BoldMode(PrinterModeState.Off);
        }

        public void NewLines(int lines)
        {
            for (int i = 0; i < lines; i++)
                NewLine();
        }

        public void Separator(char separator)
        {
            Append(new string(separator, 32));
        }

        /// <summary>
        /// EAN-13 (GS k 67) with its human-readable digits where position says (GS H).
        /// </summary>
        public void Ean13(string code, Positions positions)
        {
            Command(GS, (byte)'H', (byte)positions);
            Command(GS, (byte)'k', 67, (byte)code.Length);
            document.AddRange(Encoding.ASCII.GetBytes(code));
        }

        /// <summary>
        /// The image as a raster (GS v 0), one bit a dot, dark pixels printed.
        /// </summary>
        public void Image(Bitmap image)
        {
            int widthBytes = (image.Width + 7) / 8;
            Command(GS, (byte)'v', (byte)'0', 0, (byte)widthBytes, (byte)(widthBytes >> 8), (byte)image.Height, (byte)(image.Height >> 8));
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < widthBytes * 8; x += 8)
                {
                    byte dots = 0;
                    for (int bit = 0; bit < 8 && x + bit < image.Width; bit++)
                    {
                        Color pixel = image.GetPixel(x + bit, y);
                        if (pixel.A > 127 && pixel.GetBrightness() < 0.5f)
                            dots |= (byte)(0x80 >> bit);
                    }
                    document.Add(dots);
                }
            }
        }

        public void PrintDocument()
        {
            using (FileStream file = new FileStream(printerName, FileMode.Append))
                file.Write(document.ToArray(), 0, document.Count);
        }
    }
}
