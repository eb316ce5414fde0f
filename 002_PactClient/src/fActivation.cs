/*
 * A Windows Forms dialog that lets the user enter an activation key and activate or refresh the
 * licence object the caller passes in. The constructor reads that licence's state (null, trial,
 * activated, expired or valid) and sets the status panel, key box and buttons from it. The action
 * button starts StartActivation on a background thread, which normalises the key, activates and
 * re-checks the licence, saves it, and routes its status updates back to the UI thread through
 * Invoke with InfoMsgAction and CheckSuccess. Callers read the resulting licence from the public
 * lic field after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace PactClient
{
    public class fActivation : Form
    {
        #region fields and vars
        /// <summary>
        /// Shares the caller's licence object, so StartActivation changes the same instance. If
        /// CheckLicence replaces the object through its ref parameter, only this field sees the new
        /// one, which is why callers read it back after ShowDialog.
        /// </summary>
        public Licence lic;
        
        /// <summary>
        /// Chooses which icon InfoMsgAction shows beside the status text.
        /// </summary>
        public enum InfoImageType { OK, Error, Key, Spinner };
        /// <summary>
        /// Delegate types that let the worker thread pass InfoMsgAction and CheckSuccess to
        /// Control.Invoke.
        /// </summary>
        public delegate void InfoMsgDel(InfoImageType itype, string s);
        public delegate void CheckSuccessDel();

        private Panel panel1;
        private Label label2;
        private Label label1;
        private PictureBox pictureBox1;
        private Label label3;
        private Panel panel2;
        private Panel pnlInfo;
        private Label lblInfo;
        private PictureBox pic1;
        private Button btnCancel;
        private Button btnOK;
        private TextBox txtKey;
        private LinkLabel lnkLic;
        private ToolTip toolTip1;
        private Panel pnlOpt;
        private Label label4;
        private CheckBox chkOpt;
        private CheckBox chkAutoProxy;
        private IContainer components = null;

        #endregion

        #region init and dispose
        public fActivation(ref Licence lic)
        {
            this.lic = lic;
            InitializeComponent();
            // With chkOpt unchecked, this subtracts pnlOpt's 57-pixel height from the form and
            // hides the options panel, so the dialog opens collapsed.
            chkOpt_CheckedChanged(null, null);

            if (lic != null)
            {
                // Trial is tested first; a licence that is neither trial nor activated leaves the
                // status panel hidden.
                if (lic.IsTrial)
                {
                    pnlInfo.Visible = true;
                    pic1.Image = Properties.Resources.keys;
                    lblInfo.Text = "Program nije registriran! Preostalo je " + lic.TrialDaysLeft + " dana probnog korištenja";
                }
                else if(lic.IsActivated)
                {
                    // An activated licence shows its key read-only, and the button becomes a
                    // refresh that runs activation again with the same key.
                    txtKey.ReadOnly = true;
                    txtKey.Text = lic.ActivationKey;
                    btnOK.Enabled = true;
                    btnOK.Text = "Osvježi";
                    pnlInfo.Visible = true;
                    lnkLic.Visible = true;
                    
                    // If the licence is neither expired nor valid, the panel shows the Error image
                    // set in InitializeComponent and no text.
                    if (lic.IsExpired)
                    {
                        pic1.Image = Properties.Resources.Error;
                        lblInfo.Text = "Licenca je istekla " + lic.LicenceExpiration.Value.ToString() + ", kontaktirajte nabavljača!";
                    }
                    else if(lic.IsValid)
                    {
                        pic1.Image = Properties.Resources.OK;
                        // A missing expiration date is shown as a permanent licence.
                        if(lic.LicenceExpiration.HasValue)
                            lblInfo.Text = "Licenca je valjana i vrijedi do " + lic.LicenceExpiration.Value.ToString();
                        else
                            lblInfo.Text = "Licenca je valjana i trajna. Hvala.";
                    }
                }
            }
            else
            {
                pnlInfo.Visible = true;
                pic1.Image = Properties.Resources.Error;
                lblInfo.Text = "Licenca je oštećena ili neispravna! Aktivirajte proizvod.";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(fActivation));
            this.label3 = new Label();
            this.panel2 = new Panel();
            this.chkOpt = new CheckBox();
            this.lnkLic = new LinkLabel();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.pnlInfo = new Panel();
            this.lblInfo = new Label();
            this.pic1 = new PictureBox();
            this.panel1 = new Panel();
            this.label2 = new Label();
            this.label1 = new Label();
            this.pictureBox1 = new PictureBox();
            this.txtKey = new TextBox();
            this.toolTip1 = new ToolTip();
            this.pnlOpt = new Panel();
            this.chkAutoProxy = new CheckBox();
            this.label4 = new Label();
            this.panel2.SuspendLayout();
            this.pnlInfo.SuspendLayout();
            ((ISupportInitialize)(this.pic1)).BeginInit();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlOpt.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(5, 78);
            this.label3.Name = "label3";
            this.label3.Size = new Size(87, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Aktivacijski ključ:";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.chkOpt);
            this.panel2.Controls.Add(this.lnkLic);
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnOK);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(0, 139);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(381, 37);
            this.panel2.TabIndex = 11;
            // 
            // chkOpt
            // 
            this.chkOpt.Appearance = Appearance.Button;
            this.chkOpt.Image = (Image)resources.GetObject("chkOpt.Image");
            this.chkOpt.Location = new Point(174, 6);
            this.chkOpt.Name = "chkOpt";
            this.chkOpt.Size = new Size(33, 26);
            this.chkOpt.TabIndex = 21;
            this.chkOpt.UseVisualStyleBackColor = true;
            this.chkOpt.CheckedChanged += new EventHandler(this.chkOpt_CheckedChanged);
            // 
            // lnkLic
            // 
            this.lnkLic.AutoSize = true;
            this.lnkLic.Location = new Point(6, 11);
            this.lnkLic.Name = "lnkLic";
            this.lnkLic.Size = new Size(54, 13);
            this.lnkLic.TabIndex = 20;
            this.lnkLic.TabStop = true;
            this.lnkLic.Text = "Licenca...";
            this.toolTip1.SetToolTip(this.lnkLic, "Informacije o licenci");
            this.lnkLic.Visible = false;
            this.lnkLic.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkLic_LinkClicked);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(294, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 26);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "&Zatvori";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(213, 6);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 26);
            this.btnOK.TabIndex = 18;
            this.btnOK.Text = "&Aktiviraj";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // pnlInfo
            // 
            this.pnlInfo.BackColor = Color.White;
            this.pnlInfo.BorderStyle = BorderStyle.FixedSingle;
            this.pnlInfo.Controls.Add(this.lblInfo);
            this.pnlInfo.Controls.Add(this.pic1);
            this.pnlInfo.Location = new Point(8, 108);
            this.pnlInfo.Name = "pnlInfo";
            this.pnlInfo.Size = new Size(361, 26);
            this.pnlInfo.TabIndex = 12;
            this.pnlInfo.Visible = false;
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = DockStyle.Fill;
            this.lblInfo.Location = new Point(26, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(333, 24);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pic1
            // 
            this.pic1.Dock = DockStyle.Left;
            this.pic1.Image = Properties.Resources.Error;
            this.pic1.Location = new Point(0, 0);
            this.pic1.Name = "pic1";
            this.pic1.Size = new Size(26, 24);
            this.pic1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pic1.TabIndex = 0;
            this.pic1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = (Image)resources.GetObject("panel1.BackgroundImage");
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(381, 57);
            this.panel1.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoEllipsis = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.Location = new Point(54, 24);
            this.label2.Name = "label2";
            this.label2.Size = new Size(324, 24);
            this.label2.TabIndex = 2;
            this.label2.Text = "Molim upišite vaš aktivacijski ključ kako bi dobili ili obnovili licencu";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.label1.Location = new Point(54, 11);
            this.label1.Name = "label1";
            this.label1.Size = new Size(123, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Aktivacija programa";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(8, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(40, 40);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // txtKey
            // 
            this.txtKey.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.txtKey.Location = new Point(98, 75);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new Size(271, 22);
            this.txtKey.TabIndex = 13;
            this.txtKey.TextAlign = HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.txtKey, "Upišite 25 znamenkasti aktivacijski ključ");
            this.txtKey.TextChanged += new EventHandler(this.txtKey_TextChanged);
            // 
            // pnlOpt
            // 
            this.pnlOpt.Controls.Add(this.chkAutoProxy);
            this.pnlOpt.Controls.Add(this.label4);
            this.pnlOpt.Dock = DockStyle.Bottom;
            this.pnlOpt.Location = new Point(0, 176);
            this.pnlOpt.Name = "pnlOpt";
            this.pnlOpt.Size = new Size(381, 57);
            this.pnlOpt.TabIndex = 14;
            // 
            // chkAutoProxy
            // 
            this.chkAutoProxy.AutoSize = true;
            this.chkAutoProxy.Checked = Properties.Settings.Default.AutoDetectProxy;
            this.chkAutoProxy.CheckState = CheckState.Checked;
            this.chkAutoProxy.DataBindings.Add(new Binding("Checked", Properties.Settings.Default, "AutoDetectProxy", true, DataSourceUpdateMode.OnPropertyChanged));
            this.chkAutoProxy.Location = new Point(9, 31);
            this.chkAutoProxy.Name = "chkAutoProxy";
            this.chkAutoProxy.Size = new Size(224, 17);
            this.chkAutoProxy.TabIndex = 3;
            this.chkAutoProxy.Text = "Automatski otkrij i upotrijebi proxy server";
            this.chkAutoProxy.UseVisualStyleBackColor = true;
            this.chkAutoProxy.CheckedChanged += new EventHandler(this.chkAutoProxy_CheckedChanged);
            // 
            // label4
            // 
            this.label4.BackColor = SystemColors.ControlDark;
            this.label4.BorderStyle = BorderStyle.FixedSingle;
            this.label4.Dock = DockStyle.Top;
            this.label4.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.label4.Location = new Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(381, 23);
            this.label4.TabIndex = 0;
            this.label4.Text = "Podešavanje aktivacije";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // fActivation
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(381, 233);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.pnlInfo);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlOpt);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fActivation";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Aktivacija";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.pnlInfo.ResumeLayout(false);
            ((ISupportInitialize)(this.pic1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlOpt.ResumeLayout(false);
            this.pnlOpt.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region events

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void txtKey_TextChanged(object sender, EventArgs e)
        {
            // Hides the status panel so a result from an earlier key is not shown beside the key
            // being edited.
            pnlInfo.Visible = false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Activation runs off the UI thread so the form keeps responding and the spinner stays
            // visible while it works. IsBackground lets the process exit without waiting for this
            // thread.
            Thread t = new Thread(new ThreadStart(StartActivation));
            t.IsBackground = true;
            t.Start();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Touches controls, so it must run on the UI thread; StartActivation reaches it only
        /// through Invoke.
        /// </summary>
        public void InfoMsgAction(InfoImageType itype, string s)
        {
            pnlInfo.Visible = true;
            switch (itype)
            {
                case InfoImageType.Error:
                    pic1.Image = Properties.Resources.Error;
                    break;
                case InfoImageType.OK:
                    pic1.Image = Properties.Resources.OK;
                    break;
                case InfoImageType.Key:
                    pic1.Image = Properties.Resources.keys;
                    break;
                case InfoImageType.Spinner:
                    pic1.Image = Properties.Resources.spinner;
                    break;
            }
            lblInfo.Text = s;
        }

        /// <summary>
        /// Glavna metoda aktivacije licence
        /// </summary>
        private void StartActivation()
        {
            fActivation.InfoMsgDel d = new fActivation.InfoMsgDel(InfoMsgAction);
            this.Invoke(d, new object[] { InfoImageType.Spinner, "Provjera licence je u tijeku... Pričekajte..." });

            // Hyphens and spaces are already removed, so "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY" gives 25
            // characters and passes, while a key missing one character gives 24 and stops here.
            if (ActivationKey.Length != 25)
            {
                fActivation.InfoMsgDel d1 = new fActivation.InfoMsgDel(InfoMsgAction);
                this.Invoke(d1, new object[] { InfoImageType.Error, "Aktivacijski ključ je neispravno upisan!" });
                return;
            }

            
            try
            {
                // The key is written to the licence before the server is asked, so a rejected key
                // still stays on lic.
                lic.ActivationKey = ActivationKey;

                // ActivateLicence asks the licence server whether the key is accepted. Only then is
                // the licence checked by CheckLicence.
                if (lic.ActivateLicence())
                {
                    #region online licence activation
                    try
                    {
                        // CheckLicence may replace the object held in lic, so IsValid is read only
                        // after the call.
                        Licence.CheckLicence(ref lic);
                        
                        if (lic.IsValid)
                        {
                            fActivation.InfoMsgDel d1 = new fActivation.InfoMsgDel(InfoMsgAction);
                            this.Invoke(d1, new object[] { InfoImageType.OK, "Licenca je valjana i vrijedi do " + lic.LicenceExpiration.ToString() });

                            // The licence is saved only once it checks valid, and only then does
                            // the form switch to refresh mode.
                            lic.Save();
                            
                            this.Invoke(new CheckSuccessDel(CheckSuccess));                            
                        }
                    }
                    catch (LicenceException ex)
                    {
                        #region licence exception error
                        fActivation.InfoMsgDel d1 = new fActivation.InfoMsgDel(InfoMsgAction);
                        this.Invoke(d1, new object[] { InfoImageType.OK, ex.Message });
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        #region other unexpected exceptions
                        // This message box is shown directly from the worker thread; the status
                        // panel is then updated through Invoke.
                        MessageBox.Show(ex.Message, "Nepredviđena greška!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        fActivation.InfoMsgDel d1 = new fActivation.InfoMsgDel(InfoMsgAction);
                        this.Invoke(d1, new object[] { InfoImageType.Error, "Greška prilikom procesa aktivacije!" });
                        #endregion
                    }
                    #endregion
                }
                else
                {
                    #region local licence activation error
                    fActivation.InfoMsgDel d1 = new fActivation.InfoMsgDel(InfoMsgAction);
                    this.Invoke(d1, new object[] { InfoImageType.Error, "Aktivacijski ključ je neispravan, kontaktirajte nabavljača!" });
                    #endregion
                }
            }
            catch (Exception ex)
            {
                #region other unexpected exceptions
                MessageBox.Show(ex.Message, "Nepredviđena greška!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                fActivation.InfoMsgDel d1 = new fActivation.InfoMsgDel(InfoMsgAction);
                this.Invoke(d1, new object[] { InfoImageType.Error, "Greška prilikom procesa aktivacije!" });
                #endregion
            }
            
        }

        /// <summary>
        /// Puts the form into the same read-only, refresh state that the constructor uses for an
        /// activated licence.
        /// </summary>
        private void CheckSuccess()
        {
            txtKey.ReadOnly = true;
            btnOK.Text = "&Osvježi";
            lnkLic.Visible = true;
        }

        /// <summary>
        /// Normalises the typed key, so "ab-cd 12" becomes "ABCD12"; the length check in
        /// StartActivation runs on this form.
        /// </summary>
        private string ActivationKey
        {
            get
            {
                return txtKey.Text.Replace("-", "").Replace(" ", "").ToUpper();
            }
        }

        #endregion

        #region events

        private void lnkLic_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            fLicence f = new fLicence(lic);
            f.ShowDialog();
        }

        private void chkOpt_CheckedChanged(object sender, EventArgs e)
        {
            // Each toggle grows or shrinks the form by pnlOpt's height, so the form's size stays
            // consistent only while every state change runs this handler exactly once.
            if (chkOpt.Checked)
            {
                this.Height += pnlOpt.Height;
                pnlOpt.Visible = true;
            }
            else
            {
                this.Height -= pnlOpt.Height;
                pnlOpt.Visible = false;
            }
        }

        private void chkAutoProxy_CheckedChanged(object sender, EventArgs e)
        {
            // Saves the setting right away so it persists even if the dialog is cancelled; the
            // checkbox is also data-bound to the same setting.
            Properties.Settings.Default.AutoDetectProxy = chkAutoProxy.Checked;
            Properties.Settings.Default.Save();
        }


        #endregion
    }
}
