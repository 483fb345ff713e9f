/*
 * xUnit tests that drive the PHL7000 library classes against the driver and assert what the driver
 * reports back. Values the driver reads, such as the label, serial number and configuration
 * number, are set as PHL7000_* environment variables through libc, and key presses are injected
 * through SIM_Key. Each event handler appends a tag to one string, so a test can assert which
 * events fired and in what order.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// the tests share one device
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PHL7000.Tests
{
  public class DeviceTests
  {
    #region Device stand-in
    /// <summary>
    /// Calls libc directly so the variable is set in the native process environment that the driver
    /// reads.
    /// </summary>
    [DllImport("libc", EntryPoint = "setenv")]
    extern static Int32 SetEnv(String name, String value, Int32 overwrite);
    [DllImport("libc", EntryPoint = "unsetenv")]
    extern static Int32 UnsetEnv(String name);
    [DllImport("PHL7000EVC.dll", EntryPoint = "SIM_Key")]
    extern static void PressKey(Int32 vk);

    /// <summary>
    /// Key codes passed to SIM_Key for the scan, function and alpha keys.
    /// </summary>
    const Int32 VK_SCAN = 5;
    const Int32 VK_FN = 6;
    const Int32 VK_ALPHA = 7;
    #endregion

    /// <summary>
    /// An instance field: xUnit builds a new class instance for each test, so every test starts
    /// with an empty string.
    /// </summary>
    private String events = "";		// the events fired, in order

    #region LCD
    [Fact]
    public void LCDBacklight()
    {
      LCD lcd = new LCD();
      lcd.LCD_BKLIGHT = 3;
      Assert.Equal(3, lcd.LCD_BKLIGHT);
      // Levels above the maximum are clamped to 6, not rejected.
      lcd.LCD_BKLIGHT = 9;		// above the max level
      Assert.Equal(6, lcd.LCD_BKLIGHT);
    }
    #endregion

    #region BARCODE
    [Fact]
    public void BarcodeScan()
    {
      BARCODE barcode = new BARCODE();
      barcode.DataHandler += new EventHandler(OnData);
      SetEnv("PHL7000_LABEL", "4006381333931", 1);
      Assert.True(barcode.Scan());
      Assert.Equal("data;", events);
      Assert.Equal("4006381333931", barcode.BARCODEData);
      Assert.Equal(13, barcode.BARCODEByteLen);
      // Only the first BARCODEByteLen bytes of the raw buffer are compared.
      Assert.Equal("4006381333931", Encoding.ASCII.GetString(barcode.BARCODEDataByte, 0, 13));

      // With no label set, Scan fires no data event, so events stays "data;", and BARCODEData is
      // cleared to an empty string.
      UnsetEnv("PHL7000_LABEL");		// nothing under the scanner
      barcode.Scan();
      Assert.Equal("data;", events);
      Assert.Equal("", barcode.BARCODEData);
    }

    [Fact]
    public void SendSerial()
    {
      Assert.True(new BARCODE().SendSerial(new Byte[] { 0x1B, 0x31 }));
    }

    [Fact]
    public void FwVersion()
    {
      Assert.Equal("SIM 1.00", new BARCODE().FwVersion.TrimEnd('\0'));
    }
    #endregion

    #region KEYPAD
    [Fact]
    public void KeypadBacklight()
    {
      KEYPAD keypad = new KEYPAD();
      keypad.KEYPAD_BKLIGHT = true;
      Assert.True(keypad.KEYPAD_BKLIGHT);
      keypad.KEYPAD_BKLIGHT = false;
      Assert.False(keypad.KEYPAD_BKLIGHT);
    }

    [Fact]
    public void InputMode()
    {
      KEYPAD keypad = new KEYPAD();
      keypad.Input_Mode = 2;
      Assert.Equal(2, keypad.Input_Mode);
      // An invalid mode is ignored, and the previous mode 2 stays in effect.
      keypad.Input_Mode = 3;		// no such mode
      Assert.Equal(2, keypad.Input_Mode);
    }

    [Fact]
    public void KeyEvents()
    {
      // A label is set so that any scan the driver starts from the scan key has something to read.
      SetEnv("PHL7000_LABEL", "KEY", 1);
      BARCODE barcode = new BARCODE();
      barcode.DataHandler += new EventHandler(OnData);
      KEYPAD keypad = new KEYPAD();
      keypad.ScanKeyDownHandler += new EventHandler(OnScanDown);
      keypad.ScanKeyUpHandler += new EventHandler(OnScanUp);
      keypad.FunctionKeyDownHandler += new EventHandler(OnFnDown);
      keypad.FunctionKeyUpHandler += new EventHandler(OnFnUp);
      keypad.AlphaKeyDownHandler += new EventHandler(OnAlphaDown);
      keypad.AlphaKeyUpHandler += new EventHandler(OnAlphaUp);
      // Each press fires a down event and then an up event. No "data;" appears while scan key
      // handlers are attached.
      PressKey(VK_SCAN);
      PressKey(VK_FN);
      PressKey(VK_ALPHA);
      Assert.Equal("scan down;scan up;fn down;fn up;alpha down;alpha up;", events);

      events = "";
      // Removing a handler with a new delegate works because delegates compare equal by target and
      // method.
      keypad.ScanKeyDownHandler -= new EventHandler(OnScanDown);
      PressKey(VK_SCAN);
      Assert.Equal("scan up;", events);
      keypad.ScanKeyUpHandler -= new EventHandler(OnScanUp);
      // With both scan handlers removed, the key press makes the driver scan, which adds "data;".
      PressKey(VK_SCAN);		// the driver scans again
      Assert.Equal("scan up;data;", events);
    }
    #endregion

    #region PHL7000
    [Fact]
    public void DeviceNumbers()
    {
      SetEnv("PHL7000_SN", "12345678", 1);
      SetEnv("PHL7000_CN", "87654321", 1);
      PHL7000 device = new PHL7000();
      // The trailing NUL is kept in these strings, which is why Program trims it.
      Assert.Equal("12345678\0", device.SerialNumber);
      Assert.Equal("87654321\0", device.ConfigurationNumber);
      Assert.Equal(typeof(LCD).Assembly.GetName().Version.ToString(), device.Version);
    }

    [Fact]
    public void Audio()
    {
      PHL7000 device = new PHL7000();
      device.MIC_Gain = 3;
      Assert.Equal(3, device.MIC_Gain);
      device.VOLUME = 7;
      Assert.Equal(7, device.VOLUME);
      device.MUTE = true;
      // While muted, VOLUME reads 0. Unmuting brings back the earlier level of 7.
      Assert.Equal(0, device.VOLUME);
      device.MUTE = false;
      Assert.Equal(7, device.VOLUME);
    }

    [Fact]
    public void Reboot()
    {
      LCD lcd = new LCD();
      lcd.LCD_BKLIGHT = 2;
      new PHL7000().Reboot();
      // The reset is seen through an LCD object created before the reboot, so the level lives in
      // the device and not in the object.
      Assert.Equal(6, lcd.LCD_BKLIGHT);
    }
    #endregion

    #region Driver check
    [Fact]
    public void EachClassNeedsTheDriver()
    {	// where \Windows\PHL7000EVC.DLL is missing
      String folder = Directory.GetCurrentDirectory();
      // Switches to a new empty temporary folder so the driver DLL cannot be found there.
      Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
      try
      {
        Assert.Throws<FileNotFoundException>(NewLCD);
        Assert.Throws<FileNotFoundException>(NewBARCODE);
        Assert.Throws<FileNotFoundException>(NewKEYPAD);
        Assert.Throws<FileNotFoundException>(NewPHL7000);
      }
      finally
      {
        // Restored in finally, so later tests still find the driver even if an assertion fails.
        Directory.SetCurrentDirectory(folder);
      }
    }

    /// <summary>
    /// Wrappers like this one are needed because Assert.Throws takes an Action, and a bare
    /// constructor call is not one.
    /// </summary>
    private static void NewLCD()
    {
      new LCD();
    }

    private static void NewBARCODE()
    {
      new BARCODE();
    }

    private static void NewKEYPAD()
    {
      new KEYPAD();
    }

    private static void NewPHL7000()
    {
      new PHL7000();
    }
    #endregion

    #region Event handlers
    private void OnData(object sender, EventArgs e)
    {
      events += "data;";
    }

    private void OnScanDown(object sender, EventArgs e)
    {
      events += "scan down;";
    }

    private void OnScanUp(object sender, EventArgs e)
    {
      events += "scan up;";
    }

    private void OnFnDown(object sender, EventArgs e)
    {
      events += "fn down;";
    }

    private void OnFnUp(object sender, EventArgs e)
    {
      events += "fn up;";
    }

    private void OnAlphaDown(object sender, EventArgs e)
    {
      events += "alpha down;";
    }

    private void OnAlphaUp(object sender, EventArgs e)
    {
      events += "alpha up;";
    }
    #endregion
  }
}
