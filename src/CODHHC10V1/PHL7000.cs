/*
 * Routes managed calls to the handheld's native hardware libraries and turns native window
 * messages into .NET events. BASEAPI declares each hardware call as a virtual with a fixed default
 * result, and SDKAPI overrides them with P/Invoke calls into two native libraries. The public
 * classes BARCODE, KEYPAD and PHL7000 each create their own SDKAPI and wrap its calls as
 * properties, methods and events. For events, a hidden MessageWindow receives application-defined
 * messages and calls On* methods on a Component, which raise the events that callers attach
 * through the public wrappers. A barcode handler then reads the scanned data back through the
 * native call. Keypad handlers change the native key-notification mask as they are attached and
 * removed.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using Microsoft.WindowsCE.Forms;
using System.Reflection;

namespace PHL7000
{
  /// <summary>
  /// Each hardware call is a virtual with a fixed default (0, true or nothing), so a subclass binds
  /// only what it overrides; SDKAPI overrides every one of them.
  /// </summary>
  abstract class BASEAPI
	{
    internal static bool bFullFramework = false;
    /// <summary>
    /// Runs once, before BASEAPI is first used; any platform other than WinCE counts as the full
    /// framework.
    /// </summary>
    static BASEAPI()
    {
      if( Environment.OSVersion.Platform == PlatformID.WinCE )
        bFullFramework = false;
      else
        bFullFramework = true;
    }

    public static bool FullFramework	// Expose this flag to identify whether it is SP / SDK
    {
      get
      {
        return ( bFullFramework );
      }
    }
    #region LCD
    internal virtual Int32 LCDGetBacklight()
    {	// to get current LCD backlight LVL
       return 0;
    }
    internal virtual void LCDSetBacklight(Int32 intensity)
    {	// to set Current LCD backlight LVL
    }
    #endregion
    #region Keypad
    internal virtual Int32 KPDGetBacklight()
    {	// to get current KEYPAD backlight LVL
       return 0;
    }
    internal virtual void KPDSetBacklight(Int32 intensity)
    {	// to set Current KEYPAD backlight LVL
    }
    #endregion
    #region PHL7000
    internal virtual void PHL7K_Reboot()
    {	// reboot the system
    }
    internal virtual bool PHL7K_SN_READ(Byte[] szBuff)
    {	// read serial number of device
        return ( true );
    }
    internal virtual bool PHL7K_CN_READ(Byte[] szBuff)
    {	// read configuration number of device
        return ( true );
    }
    internal virtual UInt16 PHL7K_MIC_GET()
    {	// return current MIC Gain Lvl
        return ( 0 );
    }
    internal virtual void PHL7K_MIC_SET(UInt16 usGainLv)
    {	// set current MIC Gain Lvl
    }
    internal virtual void PHL7K_VOLUME_MUTE( bool bMute )
    {	// to mute or unmute audio
        // true		to mute the audio
        // false	to unmute the audio
    }
    internal virtual Int32 PHL7K_VOLUME_GET()
    {	// to get audio volulme
        return ( 0 );
    }
    internal virtual void PHL7K_VOLUME_SET(Int32 volume)
    {	// to set audio volume
    }
    #endregion
    #region SDK (Barcode)

    internal virtual bool BCT_BarCodeScan()
    {	// to start scaning normal barcode
        return ( true );
    }

    internal virtual bool BCT_Send_CMD( Byte[] Cmd )
    {	// to send serial cmd to scan module
        return ( true );
    }

    internal virtual bool BCT_GetBarCode( Byte[] CodeData,		// the data buffer, max size 1024
        out Int32 pStatus,										// status of barcode reader, whether Scan is ready
        out Int32 Lenth											// data Length if read is OK
        )
    {	// to get barcode data
        // Out parameters must be assigned, and 0 matches ScanKeyEvent's BarCodeRead_OK, so reading
        // through this default gives status OK with length 0, which decodes to an empty string.
        pStatus = 0;
        Lenth = 0;
        return ( true );
    }

    internal virtual bool BCT_EnableKeyNotification( Byte KeyMask )
    {	// to enable SCAN FN and ALP key input from keypad
        return ( true );
    }

    internal virtual bool BCT_DisableKeyNotification( Byte KeyMask )
    {	// to disable SCAN FN and ALP key input from keypad
        return ( true );
    }

    internal virtual bool BCT_ShowVersion( String fwString )
    {	// read firmware version string
        return ( true );
    }

    internal virtual bool BCT_MaskBarCodeKeyWEDGE()
    {	// to mask the barcode input if necessary 
        return ( true );
    }

    internal virtual bool BCT_UnMaskBarCodeKeyWEDGE()
    {	// to unmask the barcode input if necessary 
        return ( true );
    }
    #endregion

    #region SDK Keypad Mode

    internal virtual bool Set_INPUT_MODE(Byte InputMode)
    {
        return (true);
    }

    internal virtual Byte Get_INPUT_MODE()
    {
        return (0);
    }
    #endregion
  }
	
  /// <summary>
  /// Each static extern stub is resolved only when it is first called, so constructing an SDKAPI
  /// does not load any native library; LCD, keypad and device calls bind to one library, and
  /// barcode and input-mode calls bind to the other.
  /// </summary>
  class SDKAPI : BASEAPI
	{
    #region LCD
    // Get and set backlight level
    [DllImport("PHL7000EVC.dll", EntryPoint = "LCDGetBacklight", SetLastError = true)]
    extern static Int32 CELCDGetBacklight();
    [DllImport("PHL7000EVC.dll", EntryPoint = "LCDSetBacklight", SetLastError = true)]
    extern static void CELCDSetBacklight(Int32 intensity);


    internal override Int32 LCDGetBacklight()
    {	// to get current LCD backlight LVL
      return (CELCDGetBacklight());
    }
    internal override void LCDSetBacklight(Int32 intensity)
    {	// to set Current LCD backlight LVL
      CELCDSetBacklight(intensity);
    }
    #endregion

    #region Keypad
    // Get and set backlight level
    [DllImport("PHL7000EVC.dll", EntryPoint = "KPDGetBacklight", SetLastError = true)]
    extern static Int32 CEKPDGetBacklight();
    [DllImport("PHL7000EVC.dll", EntryPoint = "KPDSetBacklight", SetLastError = true)]
    extern static void CEKPDSetBacklight(Int32 intensity);


    internal override Int32 KPDGetBacklight()
    {	// to get current KEYPAD backlight LVL
      return (CEKPDGetBacklight());
    }
    internal override void KPDSetBacklight(Int32 intensity)
    {	// to set Current KEYPAD backlight LVL
      CEKPDSetBacklight(intensity);
    }
    #endregion

    #region PHL7000 Extra
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_Reboot", SetLastError = true)]
    extern static void CEPHL7K_Reboot();
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_SN_READ", SetLastError = true)]
    extern static bool CEPHL7K_SN_READ(Byte[] szBuff);
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_CN_READ", SetLastError = true)]
    extern static bool CEPHL7K_CN_READ(Byte[] szBuff);
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_MIC_GET", SetLastError = true)]
    extern static UInt16 CEPHL7K_MIC_GET();
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_MIC_SET", SetLastError = true)]
    extern static void CEPHL7K_MIC_SET(UInt16 usGainLv);
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_VOLUME_MUTE", SetLastError = true)]
    extern static void CEPHL7K_VOLUME_MUTE(bool bMute);
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_VOLUME_GET", SetLastError = true)]
    extern static int CEPHL7K_VOLUME_GET();
    [DllImport("PHL7000EVC.dll", EntryPoint = "PHL7K_VOLUME_SET", SetLastError = true)]
    extern static void CEPHL7K_VOLUME_SET(int volume);

    internal override void PHL7K_Reboot()
    {
      CEPHL7K_Reboot();
    }
    internal override bool PHL7K_SN_READ(Byte[] szBuff)
    {
      return (CEPHL7K_SN_READ(szBuff));
    }
    internal override bool PHL7K_CN_READ(Byte[] szBuff)
    {
      return (CEPHL7K_CN_READ(szBuff));
    }
    internal override UInt16 PHL7K_MIC_GET()
    {
      return (CEPHL7K_MIC_GET());
    }
    internal override void PHL7K_MIC_SET(UInt16 usGainLv)
    {
      CEPHL7K_MIC_SET(usGainLv);
    }
    internal override void PHL7K_VOLUME_MUTE(bool bMute)
    {
      CEPHL7K_VOLUME_MUTE(bMute);
    }
    internal override int PHL7K_VOLUME_GET()
    {
      return CEPHL7K_VOLUME_GET();
    }
    internal override void PHL7K_VOLUME_SET(int volume)
    {
      CEPHL7K_VOLUME_SET(volume);
    }

    #endregion

    #region SDK
    #region Barcode

    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_BarCodeScan", SetLastError = true)]
    extern static bool CEBCT_BarCodeScan();

    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_Send_CMD", SetLastError = true)]
    extern static bool CEBCT_Send_CMD(Byte[] Cmd);

    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_OnOff_SDK", SetLastError = true)]
    extern static Int32 CEBCT_OnOff_SDK(bool flag);

    /// <summary>
    /// The byte array is passed as a pointer to its elements so the native side can fill the
    /// caller's buffer, and the two out ints receive the reader status and the data length.
    /// </summary>
    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_GetBarCode", SetLastError = true)]
    extern static bool CEBCT_GetBarCode(Byte[] CodeData, out Int32 pStatus, out Int32 Lenth);

    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_EnableKeyNotification", SetLastError = true)]
    extern static bool CEBCT_EnableKeyNotification(Byte KeyMask);

    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_DisableKeyNotification", SetLastError = true)]
    extern static bool CEBCT_DisableKeyNotification(Byte KeyMask);

    /// <summary>
    /// CharSet.Unicode marshals the string as a UTF-16 wide-character buffer.
    /// </summary>
    [DllImport("OBCSDKEVC.dll", EntryPoint = "BCT_ShowVersion", SetLastError = true, CharSet = CharSet.Unicode)]
    extern static bool CEBCT_ShowVersion(String fwString);

    [DllImport("OBCSDKEVC.Dll", EntryPoint = "BCT_MaskBarCodeKeyWEDGE", SetLastError = true)]
    extern static bool CEBCT_MaskBarCodeKeyWEDGE();

    [DllImport("OBCSDKEVC.Dll", EntryPoint = "BCT_UnMaskBarCodeKeyWEDGE", SetLastError = true)]
    extern static bool CEBCT_UnMaskBarCodeKeyWEDGE();


    internal override bool BCT_BarCodeScan()
    {
      return (CEBCT_BarCodeScan());
    }

    internal override bool BCT_Send_CMD(Byte[] Cmd)
    {
      return (CEBCT_Send_CMD(Cmd));
    }
    internal override bool BCT_GetBarCode(Byte[] CodeData, out Int32 pStatus, out Int32 Lenth)
    {
      return (CEBCT_GetBarCode(CodeData, out pStatus, out Lenth));
    }

    internal override bool BCT_EnableKeyNotification(Byte KeyMask)
    {
      return (CEBCT_EnableKeyNotification(KeyMask));
    }

    internal override bool BCT_DisableKeyNotification(Byte KeyMask)
    {
      return (CEBCT_DisableKeyNotification(KeyMask));
    }

    internal override bool BCT_ShowVersion(String fwString)
    {
      return (CEBCT_ShowVersion(fwString));
    }

    internal override bool BCT_MaskBarCodeKeyWEDGE()
    {
      return ( CEBCT_MaskBarCodeKeyWEDGE() );
    }

    internal override bool BCT_UnMaskBarCodeKeyWEDGE()
    {
      return ( CEBCT_UnMaskBarCodeKeyWEDGE() );
    }
    #endregion

    #region Input Mode

    [DllImport("OBCSDKEVC.dll", EntryPoint = "Set_INPUT_MODE", SetLastError = true)]
    extern static bool CESet_INPUT_MODE(Byte InputMode);
    [DllImport("OBCSDKEVC.dll", EntryPoint = "Get_INPUT_MODE", SetLastError = true)]
    extern static Byte CEGet_INPUT_MODE();

    internal override bool Set_INPUT_MODE(Byte InputMode)
    {
      return (CESet_INPUT_MODE(InputMode));
    }

    internal override Byte Get_INPUT_MODE()
    {
      return (CEGet_INPUT_MODE());
    }
    #endregion
    #endregion
  }

    #region API for Barcode

  public class BARCODE : IDisposable
  {
    #region Variable
    private SDKAPI m_API;
    /// <summary>
    /// Owns the hidden message window that raises the read notification, and the 1024-byte buffer
    /// that the data properties read into.
    /// </summary>
    private ScanKeyEvent bcKeyEvent;
    private Byte[] fwString;
    #endregion

    #region Constructor and Destructor
    /// <summary>
    /// Barcode keyboard-wedge input stays masked for as long as this object lives; Dispose or the
    /// finalizer unmasks it.
    /// </summary>
    public BARCODE()
    {
      m_API = new SDKAPI();
      bcKeyEvent = new ScanKeyEvent();
      if (!File.Exists("\\Windows\\PHL7000EVC.DLL"))
      {
        throw new FileNotFoundException("File not found PHL7000EVC.DLL");
      }
      fwString = new Byte[50];
      m_API.BCT_MaskBarCodeKeyWEDGE();
    }

    public void Dispose()
    {
      m_API.BCT_UnMaskBarCodeKeyWEDGE();
    }

    /// <summary>
    /// This covers the case where Dispose is never called; because Dispose does not suppress
    /// finalization, a disposed object unmasks a second time when it is collected.
    /// </summary>
    ~BARCODE()
    {
      m_API.BCT_UnMaskBarCodeKeyWEDGE();
    }
    #endregion

    /// <summary>
    /// Subscriptions pass straight to ScanKeyEvent.ScanKeyPress, which fires when the message
    /// window gets a read-OK notification; the handler is expected to read BARCODEData or
    /// BARCODEDataByte afterwards.
    /// </summary>
    public event EventHandler DataHandler
    {
      add
      {
        this.bcKeyEvent.ScanKeyPress += value;
      }
      remove
      {
        this.bcKeyEvent.ScanKeyPress -= value;
      }
    }

    /// <summary>
    /// Only starts the scan and returns the native result; the data arrives later through
    /// DataHandler.
    /// </summary>
    public bool Scan()
    {	// start the scan
      return (m_API.BCT_BarCodeScan());
    }

    /// <summary>
    /// Each get makes a fresh native read, so reading twice queries the reader twice.
    /// </summary>
    public String BARCODEData
    {	// get barcode data
      get
      {
        return (bcKeyEvent.getbcdata());
      }
    }

    /// <summary>
    /// Returns the shared 1024-byte buffer itself rather than a copy, so the next read overwrites
    /// it; bytes past BARCODEByteLen are left over from earlier reads.
    /// </summary>
    public byte[] BARCODEDataByte
    {
        get
        {
            return bcKeyEvent.GetbcdataByte();
        }
    }

    /// <summary>
    /// Holds the length written by the most recent BARCODEData or BARCODEDataByte read, and is 0
    /// before any read, so read one of those first.
    /// </summary>
    public Int32 BARCODEByteLen
    {
        get
        {
            return bcKeyEvent.Lenth;
        }
    }
    public bool SendSerial( Byte[] Cmd )
    {	// to send serial cmd to scan module
      return ( m_API.BCT_Send_CMD(Cmd) );
    }

    /// <summary>
    /// Passes a 16-character string of NULs to the native call as the buffer and then turns any
    /// carriage return into NUL; positions not filled stay NUL, so callers may want TrimEnd('\0').
    /// </summary>
    public String FwVersion
    {	// get firmware version
      get
      {
        String pStr = new String( '\0', 16 );
        m_API.BCT_ShowVersion( pStr );
        pStr = pStr.Replace( '\r', '\0' );		// remove the \r
        return ( pStr );
      }
    }
  }

  /// <summary>
  /// Pairs a hidden message window with a barcode buffer: the window calls OnScanKeyPress, and the
  /// subscriber then pulls the data through getbcdata or GetbcdataByte.
  /// </summary>
  internal sealed class ScanKeyEvent : Component
  {
    // status
    const Int32 BarCodeRead_OK = 0;
    /// <summary>
    /// These are the non-zero status values; getbcdata compares only against BarCodeRead_OK, so any
    /// of them makes it return an empty string.
    /// </summary>
    const Int32 BarCodeRead_Timeout = 1;
    const Int32 BarCodeRead_NotReady = 2;
    const Int32 BarCodeRead_Disable = 3;
    const Int32 BarCodeRead_ForceStop = 4;
    const Int32 BarCodeRead_Scanning = 5;
    const Int32 BarCodeRead_Continuous = 6;
    const Int32 BarCodeScanner_Ready = 7;

    internal SDKAPI bcdevAPI;
    private Int32 status;
    /// <summary>
    /// Overwritten by every native read, whatever the status.
    /// </summary>
    public Int32 Lenth;
    /// <summary>
    /// 1024 bytes matches the maximum data size that BCT_GetBarCode documents for its buffer.
    /// </summary>
    private Byte[] bcData;
    /// <summary>
    /// Kept in a field so the window lives as long as this component does and can keep receiving
    /// notifications.
    /// </summary>
    private BarcodeMessageWindow m_bcmsg;

    public ScanKeyEvent()
    {
      bcdevAPI = new SDKAPI();
      status = 0;
      bcData = new Byte[1024];
      m_bcmsg = new BarcodeMessageWindow(this);
    }

    public event EventHandler ScanKeyPress;

    /// <summary>
    /// Runs inside the window's WndProc, so handlers execute on the thread whose message loop
    /// serves that window, which is the thread that created the BARCODE.
    /// </summary>
    public void OnScanKeyPress(EventArgs e)
    {
      // With no subscriber the notification is dropped, and nothing is read from the reader.
      if (ScanKeyPress != null)
      {
        ScanKeyPress(this, e);
      }
    }

    public String getbcdata()
    {
      // The bool result is ignored, so the status alone decides; for example, status 0 with Lenth
      // 12 returns the first 12 bytes as ASCII, with any byte above 127 decoded as '?'.
      bcdevAPI.BCT_GetBarCode(bcData, out status, out Lenth);

      if (status == BarCodeRead_OK)
      {
        return ( System.Text.Encoding.ASCII.GetString ( bcData, 0, Lenth ) );
      }
      return ("");
    }

    public byte[] GetbcdataByte()
    {
        // Returns the whole buffer even when status is not OK; pair it with BARCODEByteLen to know
        // how many bytes are valid.
        bcdevAPI.BCT_GetBarCode(bcData, out status, out Lenth);
        return (bcData);
    }
  }

  internal sealed class BarcodeMessageWindow : MessageWindow
  {
    internal const Int32 WM_APP = 0x8000;
    /// <summary>
    /// Evaluates to 0x8065 (0x8000 + 101).
    /// </summary>
    internal const Int32 WM_BCS_NOTIFY = (WM_APP + 101);
    internal const UInt32 MB_OK = 0x00000000;

    private ScanKeyEvent m_parent;

    public BarcodeMessageWindow(ScanKeyEvent parent)
    {
      m_parent = parent;
    }

    protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
    {
      if (m.Msg == WM_BCS_NOTIFY) // check app defined message
      {
        // Per the inline note, an lParam of 0 means a successful read; any other value raises no
        // event.
        if ((Int32)m.LParam == 0) // (NOTIFY_READ_OK)
        {
          m_parent.OnScanKeyPress(new System.EventArgs());
        }
      }

      // Every message, handled or not, still goes to the base window procedure.
      base.WndProc(ref m);
    }
  }

    #endregion

    #region API for KEYPAD
  public class KEYPAD : IDisposable
  {
    #region Variables
      /// <summary>
      /// These are bit masks for the key-notification calls and can be combined with OR.
      /// </summary>
      internal const Byte KEY_Scan = 0x01;
      internal const Byte KEY_FN = 0x02;
      internal const Byte KEY_ALPHA = 0x04;

    private SDKAPI m_API;
    private KEYPADEvent keypadEvent;

    /// <summary>
    /// Each flag records whether a down or up handler has claimed its key; a key's notification is
    /// re-enabled only once both its down and up flags are false.
    /// </summary>
    internal bool IsScanDownEventSet = false;
    internal bool IsScanUpEventSet = false;
    internal bool IsFnDownEventSet = false;
    internal bool IsFnUpEventSet = false;
    internal bool IsAlphaDownEventSet = false;
    internal bool IsAlphaUpEventSet = false;
    #endregion


    public KEYPAD()
    {
      if ( !File.Exists("\\Windows\\PHL7000EVC.DLL") )
      {
        throw new FileNotFoundException("File not found PHL7000EVC.DLL");
      }
      m_API = new SDKAPI();
      keypadEvent = new KEYPADEvent();
      IsScanDownEventSet = IsScanUpEventSet = IsFnDownEventSet = IsFnUpEventSet = IsAlphaDownEventSet = IsAlphaUpEventSet = false;

      // 0x01 | 0x02 | 0x04 = 0x07, which enables notification for all three keys at once.
      m_API.BCT_EnableKeyNotification(KEY_Scan | KEY_FN | KEY_ALPHA );
    }

    public void Dispose()
    {
      GC.Collect();
    }

    /// <summary>
    /// The getter reads any non-zero level as on; the setter writes either 1023 or 0.
    /// </summary>
    public Boolean KEYPAD_BKLIGHT
    {	// to get and set backlight status
      get
      {
        Int32 bklight = m_API.KPDGetBacklight();
        if (bklight == 0)
          return ( false );
        else
          return ( true );
      }
      set
      {
        if (value == true)
          m_API.KPDSetBacklight(1023);
        else
          m_API.KPDSetBacklight(0);
      }
      
    }


    public Byte Input_Mode
    {	// please use this to set/get keypad input mode, please do not use the above keypad backlight function
        // 0x00		disable the Fn and Alpha
        // 0x01		Alpha mode1 : support alpha uppercase
        // 0x02		Apha mode2 : support both uppcase and lowercase
        get
        {
            return (m_API.Get_INPUT_MODE());
        }
        set
        {
            // Values above 2 are ignored silently with no exception, so setting 3 leaves the mode
            // unchanged; the native result is discarded.
            if (value <= 0x02)
            {
                m_API.Set_INPUT_MODE(value);
            }
        }

    }
    #region EVENT
    /// <summary>
    /// Trace for the scan key: attaching a down handler disables notification and sets the down
    /// flag; attaching an up handler disables it again and sets the up flag; removing the down
    /// handler clears its flag but does not re-enable, because up is still set; removing the up
    /// handler then re-enables. The flag tracks whether the key is claimed, not how many delegates
    /// are attached, so a single removal clears it.
    /// </summary>
    public event EventHandler ScanKeyDownHandler
    {
      add
      {
        this.keypadEvent.ScanKeyDown += value;
        if (IsScanDownEventSet == false)
        {
          m_API.BCT_DisableKeyNotification( KEY_Scan );
          IsScanDownEventSet = true;
        }
      }
      remove
      {
        this.keypadEvent.ScanKeyDown -= value;
        IsScanDownEventSet = false;
        if (IsScanUpEventSet == false)
        {
          m_API.BCT_EnableKeyNotification( KEY_Scan );
        }
      }
    }

    /// <summary>
    /// Same scheme as ScanKeyDownHandler, and it shares KEY_Scan, so notification comes back only
    /// after both handlers are removed.
    /// </summary>
    public event EventHandler ScanKeyUpHandler
    {
      add
      {
        this.keypadEvent.ScanKeyUp += value;
        if (IsScanUpEventSet == false)
        {
          m_API.BCT_DisableKeyNotification( KEY_Scan );
          IsScanUpEventSet = true;
        }
      }
      remove
      {
        this.keypadEvent.ScanKeyUp -= value;
        IsScanUpEventSet = false;
        if (IsScanDownEventSet == false)
        {
          m_API.BCT_EnableKeyNotification( KEY_Scan );
        }
      }
    }

    /// <summary>
    /// Same scheme for the Fn key, paired with FunctionKeyUpHandler through the two KEY_FN flags.
    /// </summary>
    public event EventHandler FunctionKeyDownHandler
    {
      add
      {
        this.keypadEvent.FnKeyDown += value;
        if (IsFnDownEventSet == false)
        {
          m_API.BCT_DisableKeyNotification( KEY_FN );
          IsFnDownEventSet = true;
        }
      }
      remove
      {
        this.keypadEvent.FnKeyDown -= value;
        IsFnDownEventSet = false;
        if (IsFnUpEventSet == false)
        {
          m_API.BCT_EnableKeyNotification( KEY_FN );
        }
      }
    }

    /// <summary>
    /// Mirror of FunctionKeyDownHandler; re-enables KEY_FN only when the down flag is also clear.
    /// </summary>
    public event EventHandler FunctionKeyUpHandler
    {
      add
      {
        this.keypadEvent.FnKeyUp += value;
        if (IsFnUpEventSet == false)
        {
          m_API.BCT_DisableKeyNotification( KEY_FN );
          IsFnUpEventSet = true;
        }
      }
      remove
      {
        this.keypadEvent.FnKeyUp -= value;
        IsFnUpEventSet = false;
        if (IsFnDownEventSet == false)
        {
          m_API.BCT_EnableKeyNotification( KEY_FN );
        }
      }
    }

    /// <summary>
    /// Same scheme for the Alpha key, paired with AlphaKeyUpHandler.
    /// </summary>
    public event EventHandler AlphaKeyDownHandler
    {
      add
      {
        this.keypadEvent.AlphaKeyDown += value;
        if (IsAlphaDownEventSet == false)
        {
          m_API.BCT_DisableKeyNotification(KEY_ALPHA);
          IsAlphaDownEventSet = true;
        }
      }
      remove
      {
        this.keypadEvent.AlphaKeyDown -= value;
        IsAlphaDownEventSet = false;
        if (IsAlphaUpEventSet == false)
        {
          m_API.BCT_EnableKeyNotification(KEY_ALPHA);
        }
      }
    }

    /// <summary>
    /// Mirror of AlphaKeyDownHandler; re-enables KEY_ALPHA only when the down flag is also clear.
    /// </summary>
    public event EventHandler AlphaKeyUpHandler
    {
      add
      {
        this.keypadEvent.AlphaKeyUp += value;
        if (IsAlphaUpEventSet == false)
        {
          m_API.BCT_DisableKeyNotification(KEY_ALPHA);
          IsAlphaUpEventSet = true;
        }
      }
      remove
      {
        this.keypadEvent.AlphaKeyUp -= value;
        IsAlphaUpEventSet = false;
        if (IsAlphaDownEventSet == false)
        {
          m_API.BCT_EnableKeyNotification(KEY_ALPHA);
        }
      }
    }
    #endregion
  }


  /// <summary>
  /// Holds the six key events and the hidden window that raises them; each On* method fires its
  /// event only if something has subscribed.
  /// </summary>
  internal sealed class KEYPADEvent : Component
  {
    private KEYPADMessageWindow m_msg;

    public KEYPADEvent()
    {

      // Passing this lets the window call back into the On* methods; the field keeps the window
      // alive.
      m_msg = new KEYPADMessageWindow(this);

    }

    public event EventHandler ScanKeyDown;

    public void OnScanKeyDown(EventArgs e)
    {
      if (ScanKeyDown != null)
      {
        ScanKeyDown(this, e);
      }
    }

    public event EventHandler ScanKeyUp;

    public void OnScanKeyUp( EventArgs e)
    {
      if (ScanKeyUp != null)
      {
        ScanKeyUp(this, e);
      }
    }

    public event EventHandler FnKeyDown;

    public void OnFnKeyDown(EventArgs e)
    {
      if (FnKeyDown != null)
      {
        FnKeyDown(this, e);
      }
    }

    public event EventHandler FnKeyUp;
    public void OnFnKeyUp(EventArgs e)
    {
      if (FnKeyUp != null)
      {
        FnKeyUp(this, e);
      }
    }

    public event EventHandler AlphaKeyDown;
    public void OnAlphaKeyDown(EventArgs e)
    {
      if (AlphaKeyDown != null)
      {
        AlphaKeyDown(this, e);
      }
    }

    public event EventHandler AlphaKeyUp;
    public void OnAlphaKeyUp(EventArgs e)
    {
      if (AlphaKeyUp != null)
      {
        AlphaKeyUp(this, e);
      }
    }
  }

  internal sealed class KEYPADMessageWindow : MessageWindow
  {
    internal const Int32 WM_USER = 0x0400;
    internal const Int32 WM_APP = 0x8000;
    /// <summary>
    /// These evaluate to 0x8032 (key up) and 0x8033 (key down).
    /// </summary>
    internal const Int32 WM_USER_KEYUP = (WM_APP + 50);
    internal const Int32 WM_USER_KEYDOWN = (WM_APP + 51);
    internal const Int32 WM_BCS_NOTIFY = (WM_APP + 101);
    internal const UInt32 MB_OK = 0x00000000;
    internal const Int32 WM_USER_INPUTMODE = (WM_APP + 103);
    /// <summary>
    /// Compared against the message's WParam to tell which hardware key changed; any other WParam
    /// value is ignored.
    /// </summary>
    internal const Int32 VK_SCAN = 5;
    internal const Int32 VK_FN = 6;
    internal const Int32 VK_ALPHA = 7;
    internal const Int32 VK_F0 = 10;

    private KEYPADEvent m_parent;

    public KEYPADMessageWindow(KEYPADEvent parent)
    {
      m_parent = parent;

    }

    protected override void WndProc(ref  Microsoft.WindowsCE.Forms.Message m)
    {
      Int32 key = m.Msg;

      switch (key)
      {
          case WM_USER_KEYDOWN:
              // For example, a key-down message with WParam 6 matches VK_FN and calls OnFnKeyDown.
              key = (Int32)m.WParam;
              if (key == VK_SCAN)
              {
                  m_parent.OnScanKeyDown(new System.EventArgs());
              }
              else if (key == VK_FN)
              {
                  m_parent.OnFnKeyDown(new System.EventArgs());
              }
              else if (key == VK_ALPHA)
              {
                  m_parent.OnAlphaKeyDown(new System.EventArgs());
              }
              break;
          case WM_USER_KEYUP:
              key = (Int32)m.WParam;
              if (key == VK_SCAN)
              {
                  m_parent.OnScanKeyUp(new System.EventArgs());
              }
              else if (key == VK_FN)
              {
                  m_parent.OnFnKeyUp(new System.EventArgs());
              }
              else if (key == VK_ALPHA)
              {
                  m_parent.OnAlphaKeyUp(new System.EventArgs());
              }
              break;

          // The input-mode message is recognised but raises no event here.
          case WM_USER_INPUTMODE:
              break;
          default:
              break;
      }
      // Every message is still passed to the base window procedure after dispatch.
      base.WndProc(ref m);
    }

  }
    #endregion

    #region API for PHL7000
  public class PHL7000 : IDisposable
  {
    private SDKAPI m_API;
    private Byte[] bSN;
    private Byte[] bCN;

    public PHL7000()
    {
      m_API = new SDKAPI();
      // Nine bytes: eight digits plus a terminator byte.
      bSN = new Byte[9];
      bCN = new Byte[9];

      if (!File.Exists("\\Windows\\PHL7000EVC.DLL"))
      {
        throw new FileNotFoundException("File not found PHL7000EVC.DLL");
      }

    }

    public void Dispose()
    {
    }

    public void Reboot()
    {	// reboot the device
      m_API.PHL7K_Reboot();
    }

    /// <summary>
    /// Reports the version of the managed assembly that contains SDKAPI, not the native libraries
    /// or the device firmware.
    /// </summary>
    public String Version
    {
      get
      {
        Type t = typeof(SDKAPI);
        return (t.Assembly.GetName().Version.ToString());
      }
    }

    public String SerialNumber
    {	// get serial number - 8 digits
      get
      {
        m_API.PHL7K_SN_READ(bSN);
        // Byte 8 is forced to zero, and all nine bytes are decoded, so "12345678" comes back as a
        // nine-character string ending in '\0'.
        bSN[8] = 0;
        return (System.Text.Encoding.ASCII.GetString(bSN, 0, bSN.Length));
      }
    }
    public String ConfigurationNumber
    {	// get configuration number - 8 digits
      get
      {
        m_API.PHL7K_CN_READ(bCN);
        bCN[8] = 0;
        // Decodes nine bytes, the same length as bSN, so the result likewise ends in '\0'.
        return (System.Text.Encoding.ASCII.GetString(bCN, 0, bSN.Length));
      }
    }
    public Int32 MIC_Gain
    {	// get/set mic gain level, 0-10, mute = 0
      get
      {
        return (m_API.PHL7K_MIC_GET());
      }
      set
      {
        // There is no range check, and the cast is unchecked, so -1 becomes 65535.
        m_API.PHL7K_MIC_SET((UInt16)value);
      }
    }

    /// <summary>
    /// Write-only: there is no getter, so the current mute state cannot be read back here.
    /// </summary>
    public Boolean MUTE
    {	// mute the audio
      set
      {
        m_API.PHL7K_VOLUME_MUTE(value);
      }
    }
    public Int32 VOLUME
    {	// get/set volume, 0-10, mute = 0
      get
      {
        return ( m_API.PHL7K_VOLUME_GET() );
      }
      set
      {
        // The value is passed through with no range check.
        m_API.PHL7K_VOLUME_SET( value );
      }
    }

  }

  #endregion
}
