using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Talrotro.Util;
using System.Configuration;
using NLog;

namespace Talrotro.OfficeTools.CLRHost
{
  /// <summary>
  /// Base form for add-in dialog tools. The owner window is a native handle from the host, not a
  /// Form, so ownership and stacking are set through user32 calls.
  /// </summary>
  public class ToolBase : System.Windows.Forms.Form, ITool
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    const int WM_ACTIVATE =  0x0006; // The window has been activated or deactivated.
    const int WA_ACTIVE   =  1;      // Activated by something other than a mouse click (for example, via a call to the SetActiveWindow function).

    // Backing store for ToolID readonly property.
    string _toolID;
    // Check initialization protocol usage.
    bool _isInitialized;

    protected IClient _client;
    protected IntPtr _hwndOwner;
    protected IntPtr _hwndUserOpened;
    protected string[] _parameters;
    protected IAsyncInvokeReturn _clientsAsyncInvokeCallbackInterface;

    private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

    protected bool IsModalTool = false;
    protected Talrotro.Util.WindowHandleAdapter ownerAdapter;

    const string TOOLBASE_LOG = "Toolbase:{0}";

    /// <summary>
    /// API
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    static extern int SetWindowLong(IntPtr hwnd, int nIndex, IntPtr dwNewLong);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hwnd);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

    public virtual event DeactivateActionHandler OnDeactivateAction;

    /// <summary>
    /// Initialize tool parameters for both derived or standalone tools.
    /// </summary>
    /// <param name="client"></param>
    /// <param name="hwndOwner"></param>
    /// <param name="toolID"></param>
    protected virtual void InternalInitialize(
      IClient client, IntPtr hwndOwner, string toolID)
    {
      // Handlers are attached here rather than in the constructors, so a tool built with the
      // parameterless constructor gets no z-order handling until it is initialized.
      this.Load +=new EventHandler(Tool_Load);
      this.Closed += new EventHandler(Tool_Closed);

      _client = client;
      _hwndOwner = hwndOwner;
      _toolID = toolID;
      _isInitialized = true;
      _clientsAsyncInvokeCallbackInterface = null;
      _hwndUserOpened = IntPtr.Zero;

      // Wraps the native owner handle so Show and ShowDialog can take it as their owner.
      ownerAdapter = new WindowHandleAdapter(_hwndOwner);

      // Placement is worked out from the owner window and the current size, so the size must
      // already be final when this runs.
      Location = WindowLocation.SetWindowLocation(hwndOwner, this.Width, this.Height);
    }
    protected ToolBase()
    {
      InitializeComponent();
      // Fonts are adjusted before initialization, so the Width and Height used for placement
      // already reflect that adjustment.
      ControlsAdjuster.AdjustFontForResolution(this);
    }
    protected ToolBase(IClient client, IntPtr hwndOwner, string toolID)
    {
      InitializeComponent();
      ControlsAdjuster.AdjustFontForResolution(this);
      InternalInitialize(client, hwndOwner, toolID);
    }

    #region ITool Members

    /// <summary>
    /// Initialize tool parameters for standalone tools.
    /// </summary>
    /// <param name="client"></param>
    /// <param name="hwndOwner"></param>
    /// <param name="toolID"></param>
    public virtual void InitializeAction(
      IClient client, IntPtr hwndOwner, string toolID)
    {
      // Tools built with the three-argument constructor are already initialized, so a second call
      // from the host does nothing.
      if (this._isInitialized) return;

      this.InternalInitialize(client, hwndOwner, toolID);
    }
    #endregion

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(320, 214);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ToolBase";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "ToolBase";
      this.ResumeLayout(false);
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region ITool Members
    /// <summary>
    /// API
    /// </summary>
    /// <param name="parameters">input parameters for tool</param>
    public virtual void ActivateAction(string[] parameters)
    {
      LOGGER.Trace(TOOLBASE_LOG, "Activation - preshow");

      _parameters = parameters;
      // Modal tools show nothing here; the host shows them through ActivateModal instead.
      if (!this.IsModal)
      {
        LOGGER.Trace(TOOLBASE_LOG, "Activation - modeless show");
        this.Show (this.ownerAdapter);
      }

      LOGGER.Trace(TOOLBASE_LOG, "Activation - postshow");
    }

    /// <summary>
    /// API
    /// </summary>
    public virtual void ActivateModal()
    {
      LOGGER.Trace(TOOLBASE_LOG, "Activation - modal show");
      // Blocks until the dialog closes; everything below runs only after that.
      this.ShowDialog(this.ownerAdapter);
      // Throws if the tool was never initialized, because _toolID is still null.
      if (_toolID.ToUpper().Contains ("OPTIONS"))
      {
        using (AppSettingsWrapper.Set(null))
        {
          string sNewCount = ConfigurationManager.AppSettings["InteropCount"];
          if (sNewCount != null)
            Convert.ToInt32(sNewCount, CultureInfo.InvariantCulture);

          string sNewInterval = ConfigurationManager.AppSettings["InteropInterval"];
          if (sNewInterval != null)
            Convert.ToInt32(sNewInterval, CultureInfo.InvariantCulture);
        }
      }

      // A posted WM_ACTIVATE with WA_ACTIVE asks the target to treat itself as active
      // again once the dialog is gone.
      if (ApiRegistrySettings.IsEnabledForSDI2013ZOrder)
      {
        // this will keep the window on top of sdi 2013 galaxy browser window
        PostMessage(_hwndUserOpened == IntPtr.Zero ? _hwndOwner : _hwndUserOpened, MessageConstants.WM_ACTIVATE, (IntPtr)WA_ACTIVE, IntPtr.Zero);
      }
      else
      {
        PostMessage(this._hwndOwner, MessageConstants.WM_ACTIVATE, (IntPtr)WA_ACTIVE, IntPtr.Zero);
      }
    }

    /// <summary>
    /// Closing raises Closed, which restores the owner and fires OnDeactivateAction.
    /// </summary>
    public virtual void DeactivateAction()
    {
      this.Close();
    }

    /// <summary>
    /// API
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="parameters"></param>
    public virtual void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters)
    {
      // The callback is only stored; the base class never calls it.
      _clientsAsyncInvokeCallbackInterface = callback;
    }

    /// <summary>
    /// API
    /// </summary>
    public string ToolID
    {
      get
      {
        return _toolID;
      }
    }

    /// <summary>
    /// API
    /// </summary>
    public bool IsModal
    {
      get
      {
        return this.IsModalTool;
      }
    }
    #endregion

    //excel sometimes set foreground windows even though owner window is
    //highlayed, so have to reset owner z order right after form opened
    private void Tool_Load(object sender, EventArgs e)
    {
      // Excel can still take the foreground while the dialog opens, so the owner's z-order is
      // reset first. The native owner is then set through GWL_HWNDPARENT, and the form is placed
      // above it.
      Talrotro.Util.WindowLocation.SetWindowZOrder(_hwndOwner, IntPtr.Zero);
      SetWindowLong(this.Handle, MessageConstants.GWL_HWNDPARENT, _hwndOwner);
      Talrotro.Util.WindowLocation.SetWindowZOrder(this.Handle, _hwndOwner);
    }
    private void Tool_Closed(object sender, EventArgs e)
    {
      // Drops the native owner link so the closed form no longer refers to the host window.
      Talrotro.Util.WindowLocation.SetWindowZOrder(_hwndOwner, IntPtr.Zero);
      SetWindowLong(this.Handle, MessageConstants.GWL_HWNDPARENT, IntPtr.Zero);
      // Reports closing with the parameters from the last ActivateAction call, which may be null
      // for a tool that was only shown modally.
      if (null != OnDeactivateAction)
      {
        OnDeactivateAction(_parameters);
      }
    }
  }

  #region API Interfaces and Delegate Types

  /// <summary>
  /// API: Asynchronous return delegate
  /// </summary>
  /// <param name="parameters"></param>
  public delegate void DeactivateActionHandler(string[] parameters);

  /// <summary>
  /// API: Asynchronous return interface
  /// </summary>
  public interface IAsyncInvokeReturn
  {
    void AsyncInvokeActionReturned( string[] parameters );
  }

  /// <summary>
  /// API: The client interface that should be implemented by a .NET component
  /// </summary>
  public interface IClient
  {
    void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters);
  }

  public interface IDualContainer
  {
    void SwitchContent();
  }

  /// <summary>
  /// API: This is the interface that the tool that plugs into the Talrotro Office Tools will implement
  /// </summary>
  public interface ITool
  {
    /// <summary>
    /// API: Occurs when this tool is closed
    /// </summary>
    event DeactivateActionHandler OnDeactivateAction;

    /// <summary>
    /// API: Perform initialization
    /// </summary>
    /// <param name="client">Interface to the client - currently not used</param>
    /// <param name="hwndOwner">The handle to be used as owner of this <see cref="System.Windows.Forms.Form"/></param>
    /// <param name="toolID">Unique identifier of the tool</param>
    void InitializeAction(IClient client, IntPtr hwndOwner, string toolID);

    /// <summary>
    /// API: Activate a modeless tool
    /// </summary>
    /// <param name="parameters">Input parameters for the tool</param>
    void ActivateAction(string[] parameters);

    /// <summary>
    /// API: Activate a modal tool
    /// </summary>
    void ActivateModal();

    /// <summary>
    /// API: Deactivate this tool
    /// </summary>
    void DeactivateAction();

    /// <summary>
    /// API: Interface invoked asynchronously by the sheet
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="parameters"></param>
    void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters);

    /// <summary>
    /// API: Unique identifier of the tool
    /// </summary>
    string ToolID
    {
      get;
    }

    /// <summary>
    /// API: Flag stating whether the tool is displayed modally or not
    /// </summary>
    bool IsModal
    {
      get;
    }
  }
  #endregion
}
