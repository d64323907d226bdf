using System;
using System.Collections;
using System.Windows.Forms;
using Collabrary;

namespace MediaSpace
{
  public partial class MainForm
  {
    /// <summary>
    /// Creates the dictionary, the camera, the microphone and the face tracker; the dictionary
    /// opens only through Connect...
    /// </summary>
    private void MainForm_Load(object sender, System.EventArgs e)
    {
      videoForms = new Hashtable();
      jpeg = new JPEGClass();
      sd = new SharedDictionary();
      sd.Opened += new SharedDictionaryEvents_OpenedEventHandler(sd_Opened);
      sd.Closed += new SharedDictionaryEvents_ClosedEventHandler(sd_Closed);
      sd.Entered += new SharedDictionaryEvents_EnteredEventHandler(sd_Entered);
      sd.Exited += new SharedDictionaryEvents_ExitedEventHandler(sd_Exited);
      camera = new Camera();
      camera.Captured += new CameraEvents_CapturedEventHandler(camera_Captured);
      camera.FrameRate = 15;
      mic = new Microphone();
      mic.Captured += new MicrophoneEvents_CapturedEventHandler(mic_Captured);
      faceTracker = new FaceTracker();
    }

    private void openVideoFileMenuItem_Click(object sender, EventArgs e)
    {
      if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
      {
        videoSource = new MultimediaFile();
        videoSource.Video += new MultimediaFileEvents_VideoEventHandler(videoSource_Video);
        videoSource.Open(openFileDialog1.FileName);
        useVideoFileMenuItem.Enabled = true;
        closeVideoFileMenuItem.Enabled = true;
      }
    }
  }
}
