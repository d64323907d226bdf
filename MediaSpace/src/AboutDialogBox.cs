using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MediaSpace
{
  /// <summary>
  /// Names the program; OK closes it.
  /// </summary>
  public class AboutDialogBox : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Label nameLabel;
    private System.Windows.Forms.Button okButton;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public AboutDialogBox()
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
        if (components != null) components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.nameLabel = new System.Windows.Forms.Label();
      this.okButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // nameLabel
      // 
      this.nameLabel.Location = new System.Drawing.Point(8, 8);
      this.nameLabel.Name = "nameLabel";
      this.nameLabel.Size = new System.Drawing.Size(276, 40);
      this.nameLabel.TabIndex = 0;
      this.nameLabel.Text = "MeldaRel Collabrary Sample Media Space";
      this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // okButton
      // 
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Location = new System.Drawing.Point(108, 56);
      this.okButton.Name = "okButton";
      this.okButton.TabIndex = 1;
      this.okButton.Text = "OK";
      // 
      // AboutDialogBox
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 88);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {this.okButton, this.nameLabel});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutDialogBox";
      this.Text = "About Media Space";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
