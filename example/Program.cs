/*
 * Parses the first argument as the LCD backlight level and prints the device's serial and
 * configuration numbers and the library version. It sets the backlight and reads it back, then
 * runs one barcode scan and reports the label through the DataHandler event, or prints that
 * nothing was read.
 */
using System;
using PHL7000;

namespace Example
{
  // What an application on the handheld does with the PHL7000 library
  class Program
  {
    /// <summary>
    /// Static so that OnData can read the label from the same object that scanned.
    /// </summary>
    static BARCODE barcode;
    static bool read = false;

    static void Main(String[] args)
    {
      if (args.Length == 0)
      {
        Console.WriteLine("usage: Example LCD-backlight-level");
        return;
      }
      PHL7000.PHL7000 device = new PHL7000.PHL7000();
      // The device strings carry a trailing NUL, which is trimmed before printing.
      Console.WriteLine("Serial number: " + device.SerialNumber.TrimEnd('\0'));
      Console.WriteLine("Configuration number: " + device.ConfigurationNumber.TrimEnd('\0'));
      Console.WriteLine("Library version: " + device.Version);

      LCD lcd = new LCD();
      lcd.LCD_BKLIGHT = Int32.Parse(args[0]);
      Console.WriteLine("LCD backlight: " + lcd.LCD_BKLIGHT);

      barcode = new BARCODE();
      Console.WriteLine("Scanner firmware: " + barcode.FwVersion.TrimEnd('\0'));
      barcode.DataHandler += new EventHandler(OnData);
      barcode.Scan();
      // This test works only because OnData has already run by the time Scan returns, which is
      // what the tests expect.
      if (!read)
      {
        Console.WriteLine("Nothing was read");
      }
      barcode.Dispose();
    }

    static void OnData(object sender, EventArgs e)
    {	// a barcode was read
      read = true;
      Console.WriteLine("Barcode: " + barcode.BARCODEData + " (" + barcode.BARCODEByteLen + " bytes)");
    }
  }
}
