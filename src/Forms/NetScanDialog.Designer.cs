namespace VeldeLio
{
	partial class NetScanDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				chnl.Close();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetScanDialog));
			this.lvDevices = new System.Windows.Forms.ListView();
			this.colhdrIpAddr = new System.Windows.Forms.ColumnHeader();
			this.colhdrDisplayName = new System.Windows.Forms.ColumnHeader();
			this.colHdrVersion = new System.Windows.Forms.ColumnHeader();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.timerSend = new System.Windows.Forms.Timer(this.components);
			this.colHdrSerialNumber = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvDevices
			// 
			this.lvDevices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.colhdrIpAddr,
			this.colHdrSerialNumber,
			this.colhdrDisplayName,
			this.colHdrVersion});
			this.lvDevices.FullRowSelect = true;
			this.lvDevices.Location = new System.Drawing.Point(12, 12);
			this.lvDevices.Name = "lvDevices";
			this.lvDevices.Size = new System.Drawing.Size(515, 215);
			this.lvDevices.TabIndex = 0;
			this.lvDevices.UseCompatibleStateImageBehavior = false;
			this.lvDevices.View = System.Windows.Forms.View.Details;
			this.lvDevices.SelectedIndexChanged += new System.EventHandler(this.lvDevices_SelectedIndexChanged);
			this.lvDevices.DoubleClick += new System.EventHandler(this.lvDevices_DoubleClick);
			// 
			// colhdrIpAddr
			// 
			this.colhdrIpAddr.Text = "IP Address";
			this.colhdrIpAddr.Width = 100;
			// 
			// colhdrDisplayName
			// 
			this.colhdrDisplayName.Text = "Display name";
			this.colhdrDisplayName.Width = 200;
			// 
			// colHdrVersion
			// 
			this.colHdrVersion.Text = "Version";
			this.colHdrVersion.Width = 100;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(452, 241);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(371, 241);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// timerSend
			// 
			this.timerSend.Tick += new System.EventHandler(this.timerSend_Tick);
			// 
			// colHdrSerialNumber
			// 
			this.colHdrSerialNumber.Text = "Serial Number";
			this.colHdrSerialNumber.Width = 100;
			// 
			// NetScanDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(539, 276);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lvDevices);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetScanDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Network scanning...";
			this.Activated += new System.EventHandler(this.NetScanDialog_Activated);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ListView lvDevices;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.ColumnHeader colhdrIpAddr;
		private System.Windows.Forms.ColumnHeader colhdrDisplayName;
		private System.Windows.Forms.ColumnHeader colHdrVersion;
		private System.Windows.Forms.Timer timerSend;
		private System.Windows.Forms.ColumnHeader colHdrSerialNumber;
	}
}
