// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms assembly: only the
// Message struct and the MessageWindow class that the PHL7000 library calls. A MessageWindow
// registers a callback with coredll.dll (the device stand-in in stubs/PHL7000), and each
// message the drivers send comes back through it as a call of WndProc.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsCE.Forms
{
  public struct Message
  {
    public Int32 Msg;
    public IntPtr WParam;
    public IntPtr LParam;
  }

  public class MessageWindow
  {
    delegate void MessageCallback(Int32 msg, IntPtr wParam, IntPtr lParam);

    [DllImport("coredll.dll", EntryPoint = "RegisterMessageWindow")]
    extern static void RegisterMessageWindow(MessageCallback callback);

    // the native side keeps every callback it is given, so each delegate is kept alive here
    private static List<MessageCallback> callbacks = new List<MessageCallback>();

    public MessageWindow()
    {
      MessageCallback callback = new MessageCallback(OnMessage);
      lock (callbacks)
      {
        callbacks.Add(callback);
      }
      RegisterMessageWindow(callback);
    }

    private void OnMessage(Int32 msg, IntPtr wParam, IntPtr lParam)
    {	// a message from the drivers
      Message m = new Message();
      m.Msg = msg;
      m.WParam = wParam;
      m.LParam = lParam;
      WndProc(ref m);
    }

    protected virtual void WndProc(ref Message m)
    {
    }
  }
}
