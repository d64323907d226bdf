/*
 * Shows one media space instance in an MDI child window that starts minimised: it subscribes to
 * that instance's "/video", "/name" and, for other instances, "/audio" keys, decodes each video
 * notification into the picture box, keeps the caption set to the published name and plays audio
 * only while the window is active. MainForm uses InstanceId to find and close it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Collabrary;

namespace MediaSpace
{
  public class VideoForm : System.Windows.Forms.Form
  {
    public System.Windows.Forms.PictureBox pictureBox1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    Subscription videoSubscription;
    Subscription nameSubscription;
    Subscription audioSubscription;
    JPEG jpeg;
    Speaker spkr;
    public readonly string InstanceId;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// The window of one instance: its video and name, and for other instances its audio, which
    /// stays quenched until the window is active.
    /// </summary>
    public VideoForm(MainForm mainForm, SharedDictionary sd, string instanceId)
    {
      // Required for Windows Form Designer support
      InitializeComponent();
      // Child of the main form, so it appears in that form's Window menu list.
      MdiParent = mainForm;
      InstanceId = instanceId;
      jpeg = new JPEGClass();
      videoSubscription = sd.Subscribe(instanceId + "/video");
      videoSubscription.Notified += new SubscriptionEvents_NotifiedEventHandler(videoSubscription_Notified);
      nameSubscription = sd.Subscribe(instanceId + "/name");
      nameSubscription.Notified += new SubscriptionEvents_NotifiedEventHandler(nameSubscription_Notified);
      // Calling the handler directly sets the caption from the name already stored, without
      // waiting for a change notification.
      nameSubscription_Notified(instanceId + "/name", null, sd[instanceId + "/name"], SubscriptionNotifyStyle.snsPut, null);
      // This instance's own window gets no speaker or audio subscription, so local microphone
      // audio is not played back.
      if (instanceId != sd.Me)
      {
        spkr = new Speaker();
        audioSubscription = sd.Subscribe(instanceId + "/audio");
        audioSubscription.Notified += new SubscriptionEvents_NotifiedEventHandler(audioSubscription_Notified);
        audioSubscription.Quench = true;
      }
      Show();
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VideoForm));
      this.pictureBox1 = new System.Windows.Forms.PictureBox();

      this.SuspendLayout();
      // 
      // pictureBox1
      // 
      this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pictureBox1.Location = new System.Drawing.Point(0, 0);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(292, 245);
      this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pictureBox1.TabIndex = 0;
      this.pictureBox1.TabStop = false;
      // 
      // VideoForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 245);
      this.ControlBox = false;
      this.Controls.AddRange(new System.Windows.Forms.Control[] {this.pictureBox1});
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "VideoForm";
      this.Text = "Video Form";
      this.WindowState = FormWindowState.Minimized;
      this.Activated += new System.EventHandler(this.VideoForm_Activated);
      this.Deactivate += new System.EventHandler(this.VideoForm_Deactivate);

      this.ResumeLayout(false);

    }
    #endregion

    private void videoSubscription_Notified(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev)
    {
      // Each notification carries a JPEG buffer, which is decoded and shown as the picture; the
      // picture it replaces is freed.
      Image shown = pictureBox1.Image;
      pictureBox1.Image = Image.FromHbitmap(jpeg.Decompress(val as Collabrary.Buffer).Hbitmap);
      if (shown != null) shown.Dispose();
    }

    private void nameSubscription_Notified(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev)
    {
      // A missing name gives "Remote Video"; a value that is not a string leaves the caption
      // empty.
      Text = null != val ? val as string : "Remote Video";
    }

    private void audioSubscription_Notified(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev)
    {
      // Each notification is one waveform handed straight to the speaker.
      spkr.Play(val as IWaveform);
    }

    /// <summary>
    /// Clearing Quench on activation and setting it on deactivation means switching windows changes
    /// which instance's audio is heard.
    /// </summary>
    private void VideoForm_Activated(object sender, System.EventArgs e)
    {
      if (null != audioSubscription)
        audioSubscription.Quench = false;
    }

    private void VideoForm_Deactivate(object sender, System.EventArgs e)
    {
      if (null != audioSubscription)
        audioSubscription.Quench = true;
    }
  }
}
