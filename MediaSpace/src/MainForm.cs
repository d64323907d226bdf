/*
 * Hosts the media space window: local video frames from the camera or an opened AVI file pass
 * through camera_Captured, where the selected privacy mode changes each frame in place, and are
 * then JPEG-compressed and signalled under this instance's "/video" key of the shared dictionary,
 * while microphone samples go under "/audio". Each instance known to the dictionary, this one
 * included, gets a VideoForm child window kept in videoForms, closed again when the instance exits
 * or the connection closes. The Privacy menu picks the mode and enables only the commands that
 * mode uses. Blur and background replacement share a reference frame that is rebuilt from the
 * first frames after it is cleared, and face tracking blurs nothing until Set Face Colours has
 * initialised the tracker.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Collabrary;

namespace MediaSpace
{
  public partial class MainForm : System.Windows.Forms.Form
  {
    private MainMenu mainMenu1;
    private System.Windows.Forms.MenuItem mediaSpaceMenuItem;
    private System.Windows.Forms.MenuItem connectMenuItem;
    private System.Windows.Forms.MenuItem disconnectMenuItem;
    private System.Windows.Forms.MenuItem menuItem4;
    private System.Windows.Forms.MenuItem exitMenuItem;
    private System.Windows.Forms.MenuItem windowMenuItem;
    private System.Windows.Forms.MenuItem noPrivacyMenuItem;
    private System.Windows.Forms.MenuItem blurMenuItem;
    private System.Windows.Forms.MenuItem privacyMenuItem;
    private System.Windows.Forms.Timer forceGCTimer;
    private System.Windows.Forms.StatusBar statusBar1;
    private MenuItem backgroundReplacementMenuItem;
    private MenuItem menuItem1;
    private MenuItem setBackgroundMenuItem;
    private MenuItem menuItem2;
    private MenuItem showFaceBoundingBoxMenuItem;
    private MenuItem setFaceColoursMenuItem;
    private MenuItem faceTrackingBlurMenuItem;
    private MenuItem videoMenuItem;
    private MenuItem useCameraMenuItem;
    private MenuItem openVideoFileMenuItem;
    private OpenFileDialog openFileDialog1;
    private MenuItem menuItem5;
    private MenuItem useVideoFileMenuItem;
    private MenuItem closeVideoFileMenuItem;
    private MenuItem helpMenuItem;
    private MenuItem aboutMenuItem;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Set by the Privacy menu handlers and read for every frame in camera_Captured.
    /// </summary>
    private enum PrivacyMode {None, Blur, Subtraction, FaceTracking};
    PrivacyMode privacyMode = PrivacyMode.None;
    /// <summary>
    /// Flips between -1 and 1 on each blurred frame, so consecutive history values fall on
    /// alternate sides of the graph's midline.
    /// </summary>
    float sign = -1;
    /// <summary>
    /// While true, face tracking mode draws only the guide box and does not update the tracker;
    /// Show Face Bounding Box and the first choice of Face Tracking Blur set it, and Set Face
    /// Colours clears it.
    /// </summary>
    bool showFaceTrackingBoundingBox = false;  // used to refresh the face bounding box location
      //  without resetting to a full screen face bounding box
    bool faceTrackerHasBeenInitialised = false;  // becomes true once we call the face tracker's Init method from the menu
    Camera camera;
    /// <summary>
    /// VideoForm windows keyed by instance id; sd_Entered checks the key, so there is at most one
    /// per instance.
    /// </summary>
    Hashtable videoForms;
    JPEG jpeg;
    SharedDictionary sd;
    Microphone mic;
    /// <summary>
    /// Frame most recently handed to camera_Captured, kept so Set Face Colours can initialise the
    /// tracker from it.
    /// </summary>
    Photo lastFrameReceived;
    /// <summary>
    /// Null at start and after Set Background; UpdateReferenceFrame then rebuilds it from the next
    /// frame and the 15 after it.
    /// </summary>
    Photo referenceFrame = null;
    int updateReferenceFrameCount;
    /// <summary>
    /// One motion value per pixel column, created at the reference frame's width on the first
    /// blurred frame; index 0 holds the oldest value.
    /// </summary>
    float[] history = null;
    /// <summary>
    /// Replacement image for background replacement, loaded from the embedded resource once and
    /// resized to the reference frame's size.
    /// </summary>
    Photo background = null;
    FaceTracker faceTracker;
    /// <summary>
    /// Open video file, or null while only the camera is in use.
    /// </summary>
    MultimediaFile videoSource = null;

    public MainForm()
    {
      // Required for Windows Form Designer support
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.mediaSpaceMenuItem = new System.Windows.Forms.MenuItem();
      this.connectMenuItem = new System.Windows.Forms.MenuItem();
      this.disconnectMenuItem = new System.Windows.Forms.MenuItem();
      this.menuItem4 = new System.Windows.Forms.MenuItem();
      this.exitMenuItem = new System.Windows.Forms.MenuItem();
      this.privacyMenuItem = new System.Windows.Forms.MenuItem();
      this.noPrivacyMenuItem = new System.Windows.Forms.MenuItem();
      this.blurMenuItem = new System.Windows.Forms.MenuItem();
      this.backgroundReplacementMenuItem = new System.Windows.Forms.MenuItem();
      this.faceTrackingBlurMenuItem = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.setBackgroundMenuItem = new System.Windows.Forms.MenuItem();
      this.menuItem2 = new System.Windows.Forms.MenuItem();
      this.showFaceBoundingBoxMenuItem = new System.Windows.Forms.MenuItem();
      this.setFaceColoursMenuItem = new System.Windows.Forms.MenuItem();
      this.videoMenuItem = new System.Windows.Forms.MenuItem();
      this.useCameraMenuItem = new System.Windows.Forms.MenuItem();
      this.useVideoFileMenuItem = new System.Windows.Forms.MenuItem();
      this.menuItem5 = new System.Windows.Forms.MenuItem();
      this.openVideoFileMenuItem = new System.Windows.Forms.MenuItem();
      this.closeVideoFileMenuItem = new System.Windows.Forms.MenuItem();
      this.windowMenuItem = new System.Windows.Forms.MenuItem();
      this.forceGCTimer = new System.Windows.Forms.Timer(this.components);
      this.statusBar1 = new System.Windows.Forms.StatusBar();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.helpMenuItem = new System.Windows.Forms.MenuItem();
      this.aboutMenuItem = new System.Windows.Forms.MenuItem();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mediaSpaceMenuItem,
            this.privacyMenuItem,
            this.videoMenuItem,
            this.windowMenuItem,
            this.helpMenuItem});
      // 
      // mediaSpaceMenuItem
      // 
      this.mediaSpaceMenuItem.Index = 0;
      this.mediaSpaceMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.connectMenuItem,
            this.disconnectMenuItem,
            this.menuItem4,
            this.exitMenuItem});
      this.mediaSpaceMenuItem.Text = "&Media Space";
      // 
      // connectMenuItem
      // 
      this.connectMenuItem.Index = 0;
      this.connectMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
      this.connectMenuItem.Text = "&Connect...";
      this.connectMenuItem.Click += new System.EventHandler(this.connectMenuItem_Click);
      // 
      // disconnectMenuItem
      // 
      this.disconnectMenuItem.Enabled = false;
      this.disconnectMenuItem.Index = 1;
      this.disconnectMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
      this.disconnectMenuItem.Text = "&Disconnect...";
      this.disconnectMenuItem.Click += new System.EventHandler(this.disconnectMenuItem_Click);
      // 
      // menuItem4
      // 
      this.menuItem4.Index = 2;
      this.menuItem4.Text = "-";
      // 
      // exitMenuItem
      // 
      this.exitMenuItem.Index = 3;
      this.exitMenuItem.Text = "E&xit";
      this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
      // 
      // privacyMenuItem
      // 
      this.privacyMenuItem.Index = 1;
      this.privacyMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.noPrivacyMenuItem,
            this.blurMenuItem,
            this.backgroundReplacementMenuItem,
            this.faceTrackingBlurMenuItem,
            this.menuItem1,
            this.setBackgroundMenuItem,
            this.menuItem2,
            this.showFaceBoundingBoxMenuItem,
            this.setFaceColoursMenuItem});
      this.privacyMenuItem.Text = "&Privacy";
      // 
      // noPrivacyMenuItem
      // 
      this.noPrivacyMenuItem.Checked = true;
      this.noPrivacyMenuItem.Index = 0;
      this.noPrivacyMenuItem.RadioCheck = true;
      this.noPrivacyMenuItem.Text = "&None";
      this.noPrivacyMenuItem.Click += new System.EventHandler(this.noPrivacyMenuItem_Click);
      // 
      // blurMenuItem
      // 
      this.blurMenuItem.Index = 1;
      this.blurMenuItem.RadioCheck = true;
      this.blurMenuItem.Text = "&Blur";
      this.blurMenuItem.Click += new System.EventHandler(this.blurMenuItem_Click);
      // 
      // backgroundReplacementMenuItem
      // 
      this.backgroundReplacementMenuItem.Index = 2;
      this.backgroundReplacementMenuItem.RadioCheck = true;
      this.backgroundReplacementMenuItem.Text = "Background &Replacement";
      this.backgroundReplacementMenuItem.Click += new System.EventHandler(this.backgroundReplacementMenuItem_Click);
      // 
      // faceTrackingBlurMenuItem
      // 
      this.faceTrackingBlurMenuItem.Index = 3;
      this.faceTrackingBlurMenuItem.Text = "&Face Tracking Blur";
      this.faceTrackingBlurMenuItem.Click += new System.EventHandler(this.faceTrackingBlurMenuItem_Click);
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 4;
      this.menuItem1.Text = "-";
      // 
      // setBackgroundMenuItem
      // 
      this.setBackgroundMenuItem.Enabled = false;
      this.setBackgroundMenuItem.Index = 5;
      this.setBackgroundMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
      this.setBackgroundMenuItem.Text = "&Set Background";
      this.setBackgroundMenuItem.Click += new System.EventHandler(this.setBackgroundMenuItem_Click);
      // 
      // menuItem2
      // 
      this.menuItem2.Index = 6;
      this.menuItem2.Text = "-";
      // 
      // showFaceBoundingBoxMenuItem
      // 
      this.showFaceBoundingBoxMenuItem.Enabled = false;
      this.showFaceBoundingBoxMenuItem.Index = 7;
      this.showFaceBoundingBoxMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlB;
      this.showFaceBoundingBoxMenuItem.Text = "Show Face Bounding Box";
      this.showFaceBoundingBoxMenuItem.Click += new System.EventHandler(this.showFaceBoundingBoxMenuItem_Click);
      // 
      // setFaceColoursMenuItem
      // 
      this.setFaceColoursMenuItem.Enabled = false;
      this.setFaceColoursMenuItem.Index = 8;
      this.setFaceColoursMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
      this.setFaceColoursMenuItem.Text = "Set Face Colours";
      this.setFaceColoursMenuItem.Click += new System.EventHandler(this.setFaceColoursMenuItem_Click);
      // 
      // videoMenuItem
      // 
      this.videoMenuItem.Index = 2;
      this.videoMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.useCameraMenuItem,
            this.useVideoFileMenuItem,
            this.menuItem5,
            this.openVideoFileMenuItem,
            this.closeVideoFileMenuItem});
      this.videoMenuItem.Text = "&Video";
      // 
      // useCameraMenuItem
      // 
      this.useCameraMenuItem.Checked = true;
      this.useCameraMenuItem.Index = 0;
      this.useCameraMenuItem.Text = "Use &Camera";
      this.useCameraMenuItem.Click += new System.EventHandler(this.useCameraMenuItem_Click);
      // 
      // useVideoFileMenuItem
      // 
      this.useVideoFileMenuItem.Enabled = false;
      this.useVideoFileMenuItem.Index = 1;
      this.useVideoFileMenuItem.Text = "Use &Video File";
      this.useVideoFileMenuItem.Click += new System.EventHandler(this.useVideoFileMenuItem_Click);
      // 
      // menuItem5
      // 
      this.menuItem5.Index = 2;
      this.menuItem5.Text = "-";
      // 
      // openVideoFileMenuItem
      // 
      this.openVideoFileMenuItem.Index = 3;
      this.openVideoFileMenuItem.Text = "&Open Video File...";
      this.openVideoFileMenuItem.Click += new System.EventHandler(this.openVideoFileMenuItem_Click);
      // 
      // closeVideoFileMenuItem
      // 
      this.closeVideoFileMenuItem.Enabled = false;
      this.closeVideoFileMenuItem.Index = 4;
      this.closeVideoFileMenuItem.Text = "&Close Video File...";
      this.closeVideoFileMenuItem.Click += new System.EventHandler(this.closeVideoFileMenuItem_Click);
      // 
      // windowMenuItem
      // 
      this.windowMenuItem.Index = 3;
      this.windowMenuItem.MdiList = true;
      this.windowMenuItem.Text = "&Window";
      // 
      // forceGCTimer
      // 
      this.forceGCTimer.Enabled = true;
      this.forceGCTimer.Interval = 6000;
      this.forceGCTimer.Tick += new System.EventHandler(this.forceGCTimer_Tick);
      // 
      // statusBar1
      // 
      this.statusBar1.Location = new System.Drawing.Point(0, 576);
      this.statusBar1.Name = "statusBar1";
      this.statusBar1.Size = new System.Drawing.Size(728, 22);
      this.statusBar1.TabIndex = 1;
      this.statusBar1.Text = "Not Connected";
      // 
      // openFileDialog1
      // 
      this.openFileDialog1.Filter = "Video Fies (*.avi)|*.avi";
      // 
      // helpMenuItem
      // 
      this.helpMenuItem.Index = 4;
      this.helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.aboutMenuItem});
      this.helpMenuItem.Text = "Help";
      // 
      // aboutMenuItem
      // 
      this.aboutMenuItem.Index = 0;
      this.aboutMenuItem.Text = "About...";
      this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
      // 
      // MainForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(728, 598);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                  this.statusBar1});
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.IsMdiContainer = true;
      this.Menu = this.mainMenu1;
      this.Name = "MainForm";
      this.Text = "MeldaRel Collabrary Sample Media Space";
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.Run(new MainForm());
    }

    /// <summary>
    /// Radio-style check: every item under the same parent menu, separators included, is unchecked
    /// before the given item is checked.
    /// </summary>
    private static void ToggleMenuItemCheck(MenuItem menuItem)
    {
      foreach (MenuItem menu in menuItem.Parent.MenuItems)
        menu.Checked = false;
      menuItem.Checked = true;
    }

    /// <summary>
    /// Each privacy handler sets the mode and enables only the commands that mode uses: Set
    /// Background for background replacement, the two face commands for face tracking.
    /// </summary>
    private void noPrivacyMenuItem_Click(object sender, System.EventArgs e)
    {
      ToggleMenuItemCheck(noPrivacyMenuItem);
      privacyMode = PrivacyMode.None;
      setBackgroundMenuItem.Enabled = false;
      showFaceBoundingBoxMenuItem.Enabled = false;
      setFaceColoursMenuItem.Enabled = false;
    }

    private void blurMenuItem_Click(object sender, System.EventArgs e)
    {
      ToggleMenuItemCheck(blurMenuItem);
      privacyMode = PrivacyMode.Blur;
      setBackgroundMenuItem.Enabled = false;
      showFaceBoundingBoxMenuItem.Enabled = false;
      setFaceColoursMenuItem.Enabled = false;
    }

    private void backgroundReplacementMenuItem_Click(object sender, System.EventArgs e)
    {
      ToggleMenuItemCheck(backgroundReplacementMenuItem);
      privacyMode = PrivacyMode.Subtraction;
      setBackgroundMenuItem.Enabled = true;
      showFaceBoundingBoxMenuItem.Enabled = false;
      setFaceColoursMenuItem.Enabled = false;
    }

    private void exitMenuItem_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Runs every 6000 ms, as set in InitializeComponent, and forces a full garbage collection.
    /// </summary>
    private void forceGCTimer_Tick(object sender, System.EventArgs e)
    {
      System.GC.Collect();
    }

    private void connectMenuItem_Click(object sender, System.EventArgs e)
    {
      string defaultServerUrl = "tcp://localhost:mediaspace";
      string url = sd.PromptForUrl(defaultServerUrl);
      // An empty string from the prompt means no URL was entered, and nothing is opened.
      if (string.Empty != url)
        sd.Open(url);
    }

    private void disconnectMenuItem_Click(object sender, System.EventArgs e)
    {
      sd.Close();
    }

    /// <summary>
    /// The first frame after referenceFrame is cleared becomes the new reference and shows the wait
    /// cursor; each of the next 15 frames is pasted onto it with factor 0.1 and restores the
    /// default cursor. Once the count reaches 0 this method leaves the reference alone.
    /// </summary>
    private void UpdateReferenceFrame(Photo frame)
    {
      if (referenceFrame == null)
      {
        referenceFrame = frame.Copy(0, 0, 0, 0, 0) as Photo;
        updateReferenceFrameCount = 15;
        Cursor.Current = Cursors.WaitCursor;
      }
      else if (updateReferenceFrameCount > 0)
      {
        referenceFrame.Paste(frame, 0, 0, 0.1F);
        updateReferenceFrameCount--;
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Measures motion as the PSNR of the frame minus the reference, scrolls it into history,
    /// updates the reference from the frame, then distorts the frame and overlays a graph of the
    /// history across its bottom third.
    /// </summary>
    private void DoPrivacyModeBlur(Photo currentFrame)
    {
      UpdateReferenceFrame(currentFrame);
      if (history == null)
        history = new float[referenceFrame.Width];
      // Shifts every value one slot left, dropping the oldest, so the last slot is free for this
      // frame's value.
      Array.Copy(history, 1, history, 0, history.Length - 1);
      Photo diff = currentFrame.Copy(0, 0, currentFrame.Width, currentFrame.Height, 0) as Photo;
      object missing = System.Reflection.Missing.Value;
      diff.Subtract(referenceFrame, missing, missing);
      // PSNR is scaled so that 40 or more gives full deflection: a PSNR of 20 gives 0.5, stored as
      // -0.5 or 0.5 depending on sign.
      history[history.Length - 1] = sign * Math.Min(1, Math.Abs(diff.PSNR) / 40);
      sign *= -1;
      // Pasting the current frame into the reference with factor 0.6 updates it on every blurred
      // frame, beyond the 15 updates UpdateReferenceFrame makes.
      referenceFrame.Paste(currentFrame, 0, 0, 0.6F);
      // For a 240-pixel-high frame: historyHeight 80, historyRange 32, historyMid 36, so -0.5
      // plots at y = 36 - 16 = 20 and full deflection spans y 4 to 68.
      int historyHeight = currentFrame.Height / 3;
      int historyRange = historyHeight / 2 - 8;
      Photo historyGraph = new PhotoClass();
      historyGraph.BackgroundColor = 0x00ffffff;
      historyGraph.Width = currentFrame.Width;
      historyGraph.Height = historyHeight;
      int historyMid = historyRange + 4;
      int historyY = historyMid;
      // Column i gets a line from the previous point to this value's point, one pixel of width per
      // history slot.
      for (int i = 1; i < history.Length; i++)
      {
        int y = historyMid + (int)(historyRange * history[i]);
        historyGraph.DrawLine(i - 1, historyY, i, y, 0x000000ff, 1);
        historyY = y;
      }
      // The distortion comes after the reference update, so the reference received the undistorted
      // frame.
      currentFrame.Distort(.3F, 0);
      currentFrame.Paste(historyGraph, 0, currentFrame.Height - historyHeight, .6F);
    }

    /// <summary>
    /// Uses the same reference frame as blur; Set Background clears it so it is rebuilt from the
    /// frames that follow.
    /// </summary>
    private void DoPrivacyModeSubtraction(Photo currentFrame)
    {
      UpdateReferenceFrame(currentFrame);
      if (background == null)
      {
        background = new Photo();
        // The embedded image is loaded only once. LockBits asks for 24bpp RGB, and the finally
        // block unlocks and frees the image and its stream even if the paste throws.
        System.IO.Stream stream = typeof(MainForm).Assembly.GetManifestResourceStream("MediaSpace.Teebox.jpg");
        System.Drawing.Bitmap bitmap = System.Drawing.Image.FromStream(stream) as System.Drawing.Bitmap;
        System.Drawing.Imaging.BitmapData bmd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                                                System.Drawing.Imaging.ImageLockMode.ReadWrite, 
                                                                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        try
        {
          background.PasteBitmapData(bmd.Scan0, bmd.Width, bmd.Height, bmd.Stride);
        }
        finally
        {
          bitmap.UnlockBits(bmd);
          bitmap.Dispose();
          stream.Close();
        }
        // Matches the reference frame's width and height, the other image passed to Subtract
        // below.
        background.Resize(referenceFrame.Width, referenceFrame.Height, true);
      }
      currentFrame.Subtract(referenceFrame, background, System.Reflection.Missing.Value);
    }

    /// <summary>
    /// Also receives frames from a video file through videoSource_Video. The privacy modes change the
    /// frame in place, so peers receive the filtered image.
    /// </summary>
    private void camera_Captured(IPhoto Frame)
    {
      // Stored before filtering, but the privacy modes change this same object, so afterwards it
      // holds the filtered frame.
      lastFrameReceived = Frame as Photo;
      switch (privacyMode)
      {
        case PrivacyMode.None:
          break;
        case PrivacyMode.Blur:
          DoPrivacyModeBlur(Frame as Photo);
          break;
        case PrivacyMode.Subtraction:
          DoPrivacyModeSubtraction(Frame as Photo);
          break;
        case PrivacyMode.FaceTracking:
          DoPrivacyModeFaceTracking(Frame as Photo);
          break;
      }
      // The frame, filtered or not, is JPEG-compressed and signalled under this instance's
      // "/video" key, which the VideoForm for this instance subscribes to.
      sd.Signal(sd.Me + "/video", jpeg.Compress(Frame), -1, 1F, System.Reflection.Missing.Value);
    }

    /// <summary>
    /// Publishes a "/.transient" entry holding this instance's id and a "/name" entry with account
    /// and machine name, plus " (No Audio)" without a microphone, then makes sure a window exists
    /// for each known instance.
    /// </summary>
    private void sd_Opened(string Url, bool isServer)
    {
      statusBar1.Text = (isServer ? "Accepting connections at " : "Connected to ") + Url;
      disconnectMenuItem.Enabled = true;
      sd[sd.Me + "/.transient"] = sd.Me;
      sd[sd.Me + "/name"] = sd.AccountName + "@" + sd.MachineName + (null != mic ? string.Empty : " (No Audio)");
      foreach (SDItem item in sd.Instances)
        sd_Entered(item.Value as string);
      // it is possible that we know the server's video instance, but haven't entered yet.
      // so enter it now.
      if (sd.Server != sd.Me && sd.Contains(sd.Server + "/name"))
        sd_Entered(sd.Server);
    }

    /// <summary>
    /// Closes every remote window but keeps this instance's own. retries is 4 when Troubleshoot
    /// returns true and 0 otherwise; after an ungraceful close without troubleshooting, the user
    /// may enter a URL to reopen.
    /// </summary>
    private void sd_Closed(string Url, bool isServer, bool graceful, ConnectionStatus prevStatus, string details, out int retries)
    {
      disconnectMenuItem.Enabled = false;
      statusBar1.Text = "Not Connected";
      ArrayList victims = new ArrayList();
      foreach (VideoForm form in videoForms.Values)
        if (form.InstanceId != sd.Me)
          victims.Add(form);
      // Removal happens in a second loop because videoForms cannot be changed while its Values are
      // being enumerated.
      foreach (VideoForm form in victims)
      {
        videoForms.Remove(form.InstanceId);
        form.Close();
      }
      retries = 0;

      if (sd.Troubleshoot("Media Space", Url, graceful, isServer, prevStatus, details))
      {
        retries = 4;
        disconnectMenuItem.Enabled = true;
      }
      else if (!graceful)
      {
        string serverUrl = sd.PromptForUrl(Url);
        if (string.Empty != serverUrl)
        {
          disconnectMenuItem.Enabled = true;
          sd.Open(serverUrl);
        }
      }
    }

    private void sd_Entered(string instance)
    {
      // An instance that already has a window, such as this one after a reconnect, is not
      // entered again.
      if (!videoForms.Contains(instance))
        videoForms.Add(instance, new VideoForm(this, sd, instance));
    }

    /// <summary>
    /// Does nothing for an instance that has no window.
    /// </summary>
    private void sd_Exited(string instance)
    {
      if (videoForms[instance] is VideoForm form)
      {
        videoForms.Remove(instance);
        form.Close();
      }
    }

    /// <summary>
    /// Samples go under "/audio"; the VideoForm of this instance in each other process subscribes
    /// to that key and plays them.
    /// </summary>
    private void mic_Captured(IWaveform samples)
    {
      sd.Signal(sd.Me + "/audio", samples, 1, 0F, System.Reflection.Missing.Value);
    }

    private void setBackgroundMenuItem_Click(object sender, System.EventArgs e)
    {
      // Clearing the reference makes UpdateReferenceFrame rebuild it from the next frames.
      referenceFrame = null;
    }

    private void faceTrackingBlurMenuItem_Click(object sender, System.EventArgs e)
    {
      ToggleMenuItemCheck(faceTrackingBlurMenuItem);
      privacyMode = PrivacyMode.FaceTracking;
      // Only before the first Set Face Colours does choosing this mode show the guide box; later,
      // tracking resumes with the earlier initialisation.
      if (!faceTrackerHasBeenInitialised)
        showFaceTrackingBoundingBox = true;
      setBackgroundMenuItem.Enabled = false;
      showFaceBoundingBoxMenuItem.Enabled = true;
      setFaceColoursMenuItem.Enabled = true;
    }

    private void DoPrivacyModeFaceTracking(Photo frame)
    {
      // The tracker is updated, a mask gets a rectangle of x ± Width and y ± length around the
      // tracked point, with y turned into a row by subtracting from the frame height, and a
      // distorted copy of the frame is pasted back through that mask.
      if (!showFaceTrackingBoundingBox)
      {
        faceTracker.Update(frame);
        Photo mask = new PhotoClass();
        mask.BackgroundColor = 0x00ffffff;
        mask.Resize(frame.Width, frame.Height, false);
        mask.Rectangle(faceTracker.x - faceTracker.Width, frame.Height - (faceTracker.y - faceTracker.length),
                       faceTracker.x + faceTracker.Width, frame.Height - (faceTracker.y + faceTracker.length), 0x00000000, 1, 0, 0, 0x00000000);
        Photo blurredFrame = frame.Copy(0, 0, 0, 0, 0) as Photo;
        blurredFrame.Distort(0.3F, 0);
        frame.PasteEx(blurredFrame, 0, 0, mask);
      }
      else
        frame.Rectangle(frame.Width / 4, frame.Height / 4, 3 * frame.Width / 4, 3 * frame.Height / 4, 0x0000ff00, 5, 0, 0, -1);  
    }

    private void showFaceBoundingBoxMenuItem_Click(object sender, System.EventArgs e)
    {
      // Tracking pauses and the guide box returns until Set Face Colours is chosen again.
      showFaceTrackingBoundingBox = true;
    }

    private void setFaceColoursMenuItem_Click(object sender, System.EventArgs e)
    {
      // Needs at least one frame in lastFrameReceived. The region is computed from that frame's
      // size to match the guide box.
      faceTracker.Init(lastFrameReceived, lastFrameReceived.Width / 4, lastFrameReceived.Height / 4, 3 * lastFrameReceived.Width / 4, 3 *lastFrameReceived.Height / 4);
      // Clearing the flag switches DoPrivacyModeFaceTracking from the guide box to tracking on the
      // next frame.
      faceTrackerHasBeenInitialised = true;
      showFaceTrackingBoundingBox = false;
    }

    /// <summary>
    /// Stops the file's playback, if any, and restores the camera frame rate of 15.
    /// </summary>
    private void useCameraMenuItem_Click(object sender, EventArgs e)
    {
      if (videoSource != null)
        videoSource.AutoPlay(0, 0, 0);
      camera.FrameRate = 15;
    }

    /// <summary>
    /// Setting the camera frame rate to 0 leaves the file as the frame source; nothing happens when
    /// no file is open.
    /// </summary>
    private void useVideoFileMenuItem_Click(object sender, EventArgs e)
    {
      if (videoSource != null)
      {
        camera.FrameRate = 0;
        videoSource.AutoPlay(0, 0, -1);
      }
    }

    /// <summary>
    /// File frames take the same path as camera frames, privacy filtering and signalling included.
    /// </summary>
    private void videoSource_Video(int position, IPhoto Frame)
    {
      camera_Captured(Frame);
    }

    private void closeVideoFileMenuItem_Click(object sender, EventArgs e)
    {
      // Switching back to the camera first keeps frames arriving after the file is closed.
      useCameraMenuItem_Click(this, e);
      if (videoSource != null)
      {
        videoSource.AutoPlay(0, 0, 0);
        videoSource.Close();
        videoSource = null;
      }
      useVideoFileMenuItem.Enabled = false;
    }

    private void aboutMenuItem_Click(object sender, EventArgs e)
    {
      AboutDialogBox dialogBox = new AboutDialogBox();
      dialogBox.ShowDialog(this);
    }

  }
}
