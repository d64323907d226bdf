/*
 * Runs the Media Space main form through its private menu handlers and fields, and checks what it
 * shows and sends. Answer watches for modal dialogs with a form timer, so it can be armed before a
 * handler that opens a dialog is called. Connect and the tests use it to fill in URL prompts and
 * accept boxes. Sent subscribes to the form's own video key and decodes each sent JPEG frame, so
 * tests can sample pixels of what peers receive.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Collabrary;
using MediaSpace;
using Xunit;

namespace Tests
{
	public class MediaSpaceTests
	{
		static MainForm Start()
		{
			MainForm form = new MainForm();
			form.Show();
			return form;
		}

		/// <summary>
		/// Answers the next modal dialog once it shows: the handler gets the dialog's form.
		/// </summary>
		static void Answer(Action<Form> handler)
		{
			// A Windows Forms timer ticks on the UI thread, so it keeps firing inside the modal
			// loop that a dialog runs and can touch the dialog directly.
			Timer answer = new Timer();
			answer.Interval = 100;
			answer.Tick += delegate
			{
				Form dialog = Form.ActiveForm;
				foreach (Form form in Application.OpenForms)
					if (form.Modal)
						dialog = form;
				if (dialog == null || !dialog.Modal)
					return;
				// The timer stops before the handler runs, so a handler that closes the dialog or
				// arms another Answer is not called twice.
				answer.Stop();
				handler(dialog);
			};
			answer.Start();
		}

		/// <summary>
		/// Connect... answered with url.
		/// </summary>
		static void Connect(MainForm form, string url)
		{
			Answer(delegate(Form prompt)
			{
				prompt.Controls[0].Text = url;
				((Button) prompt.AcceptButton).PerformClick();
			});
			// The answer is armed before the handler is called so it is already polling when the
			// prompt appears.
			Ui.Call(form, "connectMenuItem_Click", null, EventArgs.Empty);
		}

		/// <summary>
		/// Closes the form and stops its camera, which a program's end would stop.
		/// </summary>
		static void Close(MainForm form)
		{
			Ui.Field<Camera>(form, "camera").FrameRate = 0;
			form.Close();
		}

		static Hashtable Windows(MainForm form)
		{
			return Ui.Field<Hashtable>(form, "videoForms");
		}

		/// <summary>
		/// Keeps the last frame that the form sends.
		/// </summary>
		class Sent
		{
			/// <summary>
			/// Held in a field so the subscription stays reachable as long as the Sent object is.
			/// </summary>
			public Subscription Subscription;
			public IPhoto Frame;

			public Sent(MainForm form)
			{
				SharedDictionary sd = Ui.Field<SharedDictionary>(form, "sd");
				Subscription = sd.Subscribe(sd.Me + "/video");
				Subscription.Notified += delegate(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev)
				{
					// Each notification's value is a sent frame as a JPEG buffer; decoding it
					// replaces Frame.
					Frame = new JPEGClass().Decompress((Collabrary.Buffer) val);
				};
			}

			/// <summary>
			/// The colour at a point of a frame sent from now on.
			/// </summary>
			public Color Next(int x, int y, int frames = 1)
			{
				// Frame is cleared and awaited once per requested frame, so frames = 2 discards
				// the first frame after a mode change and samples the next.
				for (int i = 0; i < frames; i++)
				{
					Frame = null;
					Ui.Wait(() => Frame != null);
				}
				return MediaTests.At(Frame, x, y);
			}
		}

		static bool Near(Color expected, Color actual)
		{
			return Math.Abs(expected.R - actual.R) <= 16 && Math.Abs(expected.G - actual.G) <= 16 && Math.Abs(expected.B - actual.B) <= 16;
		}

		[Fact]
		public void InstancesSeeEachOthersVideoUntilOneDisconnects() => Ui.Run(delegate
		{
			MainForm server = Start();
			Assert.Equal("MeldaRel Collabrary Sample Media Space", server.Text);
			Assert.NotNull(server.Icon);
			StatusBar status = Ui.Field<StatusBar>(server, "statusBar1");
			Assert.Equal("Not Connected", status.Text);
			int port = Ui.Port();
			Connect(server, "tcp://*:" + port);
			Ui.Wait(() => status.Text == "Accepting connections at tcp://*:" + port && Windows(server).Count == 1);
			VideoForm own = (VideoForm) new ArrayList(Windows(server).Values)[0];
			Assert.Equal(Environment.UserName + "@" + Environment.MachineName, own.Text);
			Ui.Wait(() => own.pictureBox1.Image != null);
			Image first = own.pictureBox1.Image;
			Ui.Wait(() => own.pictureBox1.Image != first);
			// The first image's width now throws, so the window disposed the frame it replaced.
			Assert.Throws<ArgumentException>(() => first.Width);

			MainForm client = Start();
			Connect(client, "tcp://localhost:" + port);
			Ui.Wait(() => Windows(client).Count == 2 && Windows(server).Count == 2);
			Assert.Equal("Connected to tcp://localhost:" + port, Ui.Field<StatusBar>(client, "statusBar1").Text);
			SharedDictionary serverSd = Ui.Field<SharedDictionary>(server, "sd");
			// The table is keyed by instance id, so the server's window is looked up by the server
			// dictionary's Me.
			VideoForm remote = (VideoForm) Windows(client)[serverSd.Me];
			Ui.Wait(() => remote.pictureBox1.Image != null && remote.Text == own.Text);
			// Activating the remote window should make its speaker play, which shows as the
			// speaker's played field being set.
			Ui.Call(remote, "VideoForm_Activated", remote, EventArgs.Empty);
			Speaker speaker = Ui.Field<Speaker>(remote, "spkr");
			Ui.Wait(() => Ui.Field<IWaveform>(speaker, "played") != null);

			Ui.Call(client, "disconnectMenuItem_Click", null, EventArgs.Empty);
			// Disconnecting removes the peer window on both sides and disposes it, leaving each
			// form only its own.
			Ui.Wait(() => Windows(client).Count == 1 && Windows(server).Count == 1 && remote.IsDisposed);
			Assert.Equal("Not Connected", Ui.Field<StatusBar>(client, "statusBar1").Text);

			// Connecting again shows the other instance's window beside the kept own one.
			Connect(client, "tcp://localhost:" + port);
			Ui.Wait(() => Windows(client).Count == 2 && Windows(client).ContainsKey(serverSd.Me) && Windows(server).Count == 2);
			Ui.Call(client, "disconnectMenuItem_Click", null, EventArgs.Empty);
			Close(client);
			Close(server);
		});

		[Fact]
		public void LosingTheServerAsksTroubleshootThenForAnotherUrl() => Ui.Run(delegate
		{
			// lost and next are bare dictionaries serving on two free ports; the client first
			// connects to lost.
			int port = Ui.Port(), other = Ui.Port();
			SharedDictionary lost = new SharedDictionary(), next = new SharedDictionary();
			lost.Open("tcp://*:" + port);
			next.Open("tcp://*:" + other);
			Ui.Wait(() => lost.Status == ConnectionStatus.Opened && next.Status == ConnectionStatus.Opened);
			MainForm client = Start();
			Connect(client, "tcp://localhost:" + port);
			StatusBar status = Ui.Field<StatusBar>(client, "statusBar1");
			Ui.Wait(() => status.Text == "Connected to tcp://localhost:" + port);
			string asked = null;
			// The first dialog after lost closes is the troubleshoot box. Its handler arms the URL
			// answer before cancelling, so the prompt that follows is answered with the other
			// port.
			Answer(delegate(Form troubleshoot)
			{
				asked = troubleshoot.Text;
				Answer(delegate(Form prompt)
				{
					prompt.Controls[0].Text = "tcp://localhost:" + other;
					((Button) prompt.AcceptButton).PerformClick();
				});
				troubleshoot.DialogResult = DialogResult.Cancel;
			});
			lost.Close();
			Ui.Wait(() => status.Text == "Connected to tcp://localhost:" + other);
			Assert.Equal("Media Space", asked);
			Ui.Call(client, "disconnectMenuItem_Click", null, EventArgs.Empty);
			Close(client);
		});

		[Fact]
		public void EachPrivacyModeChangesWhatIsSent() => Ui.Run(delegate
		{
			MainForm form = Start();
			Sent sent = new Sent(form);
			Color grey = Color.FromArgb(128, 128, 128);
			// (0, 239) is the bottom-left pixel of the 320 by 240 frames; with no privacy mode it
			// is expected to be mid grey.
			Assert.True(Near(grey, sent.Next(0, 239)));

			Ui.Field<MenuItem>(form, "blurMenuItem").PerformClick();
			// After blur is turned on one frame is skipped; the bottom-left then reads near (204,
			// 204, 204) while the top-left stays grey.
			Assert.True(Near(Color.FromArgb(204, 204, 204), sent.Next(0, 239, 2)));
			Assert.True(Near(grey, sent.Next(0, 0)));

			Ui.Field<MenuItem>(form, "backgroundReplacementMenuItem").PerformClick();
			Assert.True(Ui.Field<MenuItem>(form, "setBackgroundMenuItem").Enabled);
			// Background replacement also enables Set Background, and the top-left pixel is
			// expected to be white after 18 frames.
			Assert.True(Near(Color.White, sent.Next(0, 0, 18)));

			Ui.Field<MenuItem>(form, "faceTrackingBlurMenuItem").PerformClick();
			Assert.True(Near(Color.Lime, sent.Next(82, 120)));
			Ui.Field<MenuItem>(form, "setFaceColoursMenuItem").PerformClick();
			Assert.False(Near(Color.Lime, sent.Next(82, 120, 2)));
			// The tracker's y is flipped against the 240-row height so both values are compared in
			// top-down coordinates.
			int[] box = { Ui.Field<FaceTracker>(form, "faceTracker").x, 240 - Ui.Field<FaceTracker>(form, "faceTracker").y };
			Assert.InRange(box[0], 140, 190);
			Assert.InRange(box[1], 110, 130);
			Close(form);
		});

		[Fact]
		public void AVideoFilesFramesReplaceTheCamerasUntilClosed() => Ui.Run(delegate
		{
			// A single red 32 by 24 frame is written as an AVI in the temp folder.
			string path = Path.Combine(Path.GetTempPath(), "frames.avi");
			MediaTests.WriteAvi(path, 32, 24, Color.Red);
			MainForm form = Start();
			Sent sent = new Sent(form);
			// The file dialog's name is preset and Answer accepts the dialog the handler shows, so
			// no path is typed.
			Ui.Field<OpenFileDialog>(form, "openFileDialog1").FileName = path;
			Answer(delegate(Form dialog) { ((Button) dialog.AcceptButton).PerformClick(); });
			Ui.Call(form, "openVideoFileMenuItem_Click", null, EventArgs.Empty);
			Assert.True(Ui.Field<MenuItem>(form, "useVideoFileMenuItem").Enabled);
			Ui.Field<MenuItem>(form, "useVideoFileMenuItem").PerformClick();
			Assert.True(Near(Color.Red, sent.Next(10, 10, 2)));
			Assert.Equal(32, sent.Frame.Width);

			// Blur learned on the file's frames goes on with the camera's larger ones.
			Ui.Field<MenuItem>(form, "blurMenuItem").PerformClick();
			sent.Next(0, 0, 2);
			// Each switch is followed by two frame waits so the width read comes from a frame sent
			// after it.
			Ui.Field<MenuItem>(form, "useCameraMenuItem").PerformClick();
			sent.Next(0, 0, 2);
			Assert.Equal(320, sent.Frame.Width);

			Ui.Field<MenuItem>(form, "closeVideoFileMenuItem").PerformClick();
			sent.Next(0, 0, 2);
			Assert.Equal(320, sent.Frame.Width);
			Assert.False(Ui.Field<MenuItem>(form, "useVideoFileMenuItem").Enabled);
			Close(form);
			File.Delete(path);
		});

		[Fact]
		public void AboutShowsTheBoxAndExitCloses() => Ui.Run(delegate
		{
			MainForm form = Start();
			string shown = null;
			Answer(delegate(Form about)
			{
				foreach (Control control in about.Controls)
					shown += control.Text + ";";
				((Button) about.AcceptButton).PerformClick();
			});
			Ui.Call(form, "aboutMenuItem_Click", null, EventArgs.Empty);
			Assert.Contains("MeldaRel Collabrary Sample Media Space", shown);
			Ui.Call(form, "exitMenuItem_Click", null, EventArgs.Empty);
			Assert.True(form.IsDisposed);
		});
	}
}
