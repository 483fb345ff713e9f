using System;
using System.IO;
using Xunit;

namespace PHL7000.Tests
{
  public class DriverTests
  {
    #region Driver check
    [Fact]
    public void LCDNeedsTheDriver()
    {	// where \Windows\PHL7000EVC.DLL is missing
      String folder = Directory.GetCurrentDirectory();
      Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
      try
      {
        Assert.Throws<FileNotFoundException>(NewLCD);
      }
      finally
      {
        Directory.SetCurrentDirectory(folder);
      }
    }

    private static void NewLCD()
    {
      new LCD();
    }
    #endregion
  }
}
