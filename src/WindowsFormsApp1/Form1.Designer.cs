namespace WindowsFormsApp1
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            this.state = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.cmbRecordDevice = new System.Windows.Forms.ComboBox();
            this.btnRecordDevice = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // state
            // 
            this.state.AutoSize = true;
            this.state.Location = new System.Drawing.Point(23, 26);
            this.state.Name = "state";
            this.state.Size = new System.Drawing.Size(35, 12);
            this.state.TabIndex = 0;
            this.state.Text = "state";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(25, 54);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "挂断";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.Button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(25, 84);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "数据测试发送";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.Button2_Click);
            // 
            // cmbRecordDevice
            // 
            this.cmbRecordDevice.FormattingEnabled = true;
            this.cmbRecordDevice.Location = new System.Drawing.Point(106, 57);
            this.cmbRecordDevice.Name = "cmbRecordDevice";
            this.cmbRecordDevice.Size = new System.Drawing.Size(121, 20);
            this.cmbRecordDevice.TabIndex = 3;
            // 
            // btnRecordDevice
            // 
            this.btnRecordDevice.AutoSize = true;
            this.btnRecordDevice.Cursor = System.Windows.Forms.Cursors.Cross;
            this.btnRecordDevice.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRecordDevice.Location = new System.Drawing.Point(23, 128);
            this.btnRecordDevice.Name = "btnRecordDevice";
            this.btnRecordDevice.Size = new System.Drawing.Size(29, 12);
            this.btnRecordDevice.TabIndex = 4;
            this.btnRecordDevice.Text = "录音";
            this.btnRecordDevice.Click += new System.EventHandler(this.BtnRecordDevice_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(25, 160);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 5;
            this.button3.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.ControlBox = false;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.btnRecordDevice);
            this.Controls.Add(this.cmbRecordDevice);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.state);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label state;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ComboBox cmbRecordDevice;
        private System.Windows.Forms.Label btnRecordDevice;
        private System.Windows.Forms.Button button3;
    }
}
