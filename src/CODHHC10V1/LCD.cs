/*
 * Exposes the LCD backlight level as a property: reading passes the native level straight through,
 * while writing clamps any value above 6 down to 6 first, so a request for 9 sets 6.
 */
using System;
using System.IO;

namespace PHL7000
{
  #region API for LCD
  public class LCD : IDisposable
  {
    private SDKAPI m_API;

    public LCD()
    {
      m_API = new SDKAPI();
      if (!File.Exists("\\Windows\\PHL7000EVC.DLL"))
      {
        throw new FileNotFoundException("File not found PHL7000EVC.DLL");
      }

    }

    public void Dispose()
    {
    }

    public Int32 LCD_BKLIGHT
    {
      get
      {
        return ( m_API.LCDGetBacklight() );
      }
      set
      {
        if (value > 6)		// max level is 6
          value = 6;
        m_API.LCDSetBacklight(value);
      }
    }
  }
  #endregion
}
