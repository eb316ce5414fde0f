/*
 * Windows Forms dialog that lists a licence's fields as name and value rows in a two-column list
 * view. The constructor builds the controls first and then adds one row per field. A row's value
 * is left empty where a date has no value or the licence is not a trial. The close button is both
 * accept and cancel button, so Enter and Escape close the dialog with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PactClient
{
    /// <summary>
    /// Licence information window. Shows the values of the licence passed in.
    /// </summary>
    public class fLicence : Form
    {
        #region fields and vars
        private ListView lvInfo;
        private ColumnHeader colName;
        private ColumnHeader colValue;
        private Button btnClose;
        private IContainer components = null;
        #endregion

        #region init and dispose
        public fLicence(Licence lic)
        {
            // Must run before the AddInfo calls, because lvInfo is created here and is null until
            // then.
            InitializeComponent();

            AddInfo("Aktivacijski ključ", lic.ActivationKey);
            AddInfo("Korisnički ključ", lic.UserKey);
            // A missing date gives an empty cell; a present one is formatted with the current
            // culture's DateTime.ToString.
            AddInfo("Datum aktivacije", lic.DateActivated.HasValue ? lic.DateActivated.Value.ToString() : "");
            AddInfo("Licenca vrijedi do", lic.LicenceExpiration.HasValue ? lic.LicenceExpiration.Value.ToString() : "");
            AddInfo("Ograničenje", lic.Limitation.ToString());
            AddInfo("Preostalo dana probnog korištenja", lic.IsTrial ? lic.TrialDaysLeft.ToString() : "");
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
            this.lvInfo = new ListView();
            this.colName = new ColumnHeader();
            this.colValue = new ColumnHeader();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lvInfo
            // 
            this.lvInfo.Columns.AddRange(new ColumnHeader[] { this.colName, this.colValue });
            this.lvInfo.FullRowSelect = true;
            this.lvInfo.HeaderStyle = ColumnHeaderStyle.None;
            this.lvInfo.Location = new Point(8, 8);
            this.lvInfo.Name = "lvInfo";
            this.lvInfo.Size = new Size(365, 130);
            this.lvInfo.TabIndex = 0;
            this.lvInfo.View = View.Details;
            // 
            // colName
            // 
            this.colName.Width = 190;
            // 
            // colValue
            // 
            this.colValue.Width = 170;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(298, 146);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 26);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Zatvori";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // fLicence
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(381, 180);
            this.Controls.Add(this.lvInfo);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fLicence";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Informacije o licenci";
            this.ResumeLayout(false);
        }
        #endregion

        #region private methods
        private void AddInfo(string name, string value)
        {
            // The first string becomes the item text under colName and the second its subitem
            // under colValue; with HeaderStyle None neither column shows a header.
            lvInfo.Items.Add(new ListViewItem(new string[] { name, value }));
        }
        #endregion
    }
}
