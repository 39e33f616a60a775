namespace ATMega.Display
{
	partial class ADCConverter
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ADCConverter));
			this.btnClose = new System.Windows.Forms.Button();
			this.pbInputMux = new System.Windows.Forms.PictureBox();
			this.tbTemperature = new System.Windows.Forms.TextBox();
			this.tbBandGap = new System.Windows.Forms.TextBox();
			this.tbADC5 = new System.Windows.Forms.TextBox();
			this.tbADC4 = new System.Windows.Forms.TextBox();
			this.tbADC3 = new System.Windows.Forms.TextBox();
			this.tbADC2 = new System.Windows.Forms.TextBox();
			this.tbADC1 = new System.Windows.Forms.TextBox();
			this.tbADC0 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.tbResult = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.tbAREF = new System.Windows.Forms.TextBox();
			this.textBox13 = new System.Windows.Forms.TextBox();
			this.pbConnected1 = new System.Windows.Forms.PictureBox();
			this.pbConnected2 = new System.Windows.Forms.PictureBox();
			this.pbConnected3 = new System.Windows.Forms.PictureBox();
			this.pbConnected6 = new System.Windows.Forms.PictureBox();
			this.pbConnected7 = new System.Windows.Forms.PictureBox();
			this.pbConnected8 = new System.Windows.Forms.PictureBox();
			this.pbConnected9 = new System.Windows.Forms.PictureBox();
			this.pbConnected10 = new System.Windows.Forms.PictureBox();
			this.pbConnected11 = new System.Windows.Forms.PictureBox();
			this.pictureBox13 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected1 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected2 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected3 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected6 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected10 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected11 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected7 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected8 = new System.Windows.Forms.PictureBox();
			this.pbNotConnected9 = new System.Windows.Forms.PictureBox();
			this.tbState = new System.Windows.Forms.TextBox();
			this.tbAVcc = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbInputMux)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected9)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected10)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected11)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected9)).BeginInit();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(398, 440);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// pbInputMux
			// 
			this.pbInputMux.Image = ((System.Drawing.Image)(resources.GetObject("pbInputMux.Image")));
			this.pbInputMux.Location = new System.Drawing.Point(228, 43);
			this.pbInputMux.Name = "pbInputMux";
			this.pbInputMux.Size = new System.Drawing.Size(50, 275);
			this.pbInputMux.TabIndex = 2;
			this.pbInputMux.TabStop = false;
			// 
			// tbTemperature
			// 
			this.tbTemperature.Location = new System.Drawing.Point(81, 43);
			this.tbTemperature.Name = "tbTemperature";
			this.tbTemperature.Size = new System.Drawing.Size(58, 20);
			this.tbTemperature.TabIndex = 3;
			this.tbTemperature.Leave += new System.EventHandler(this.tbTemperature_Leave);
			this.tbTemperature.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			this.tbTemperature.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbTemperature_KeyPress);
			// 
			// tbBandGap
			// 
			this.tbBandGap.Location = new System.Drawing.Point(81, 93);
			this.tbBandGap.Name = "tbBandGap";
			this.tbBandGap.ReadOnly = true;
			this.tbBandGap.Size = new System.Drawing.Size(58, 20);
			this.tbBandGap.TabIndex = 5;
			this.tbBandGap.Text = "1.1";
			// 
			// tbADC5
			// 
			this.tbADC5.Location = new System.Drawing.Point(81, 168);
			this.tbADC5.Name = "tbADC5";
			this.tbADC5.ReadOnly = true;
			this.tbADC5.Size = new System.Drawing.Size(58, 20);
			this.tbADC5.TabIndex = 8;
			this.tbADC5.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// tbADC4
			// 
			this.tbADC4.Location = new System.Drawing.Point(81, 193);
			this.tbADC4.Name = "tbADC4";
			this.tbADC4.ReadOnly = true;
			this.tbADC4.Size = new System.Drawing.Size(58, 20);
			this.tbADC4.TabIndex = 9;
			this.tbADC4.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// tbADC3
			// 
			this.tbADC3.Location = new System.Drawing.Point(81, 218);
			this.tbADC3.Name = "tbADC3";
			this.tbADC3.ReadOnly = true;
			this.tbADC3.Size = new System.Drawing.Size(58, 20);
			this.tbADC3.TabIndex = 10;
			this.tbADC3.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// tbADC2
			// 
			this.tbADC2.Location = new System.Drawing.Point(81, 243);
			this.tbADC2.Name = "tbADC2";
			this.tbADC2.ReadOnly = true;
			this.tbADC2.Size = new System.Drawing.Size(58, 20);
			this.tbADC2.TabIndex = 11;
			this.tbADC2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// tbADC1
			// 
			this.tbADC1.Location = new System.Drawing.Point(81, 268);
			this.tbADC1.Name = "tbADC1";
			this.tbADC1.ReadOnly = true;
			this.tbADC1.Size = new System.Drawing.Size(58, 20);
			this.tbADC1.TabIndex = 12;
			this.tbADC1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// tbADC0
			// 
			this.tbADC0.Location = new System.Drawing.Point(81, 293);
			this.tbADC0.Name = "tbADC0";
			this.tbADC0.ReadOnly = true;
			this.tbADC0.Size = new System.Drawing.Size(58, 20);
			this.tbADC0.TabIndex = 13;
			this.tbADC0.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 46);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(70, 13);
			this.label1.TabIndex = 14;
			this.label1.Text = "Temperature:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 71);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 15;
			this.label2.Text = "Ground:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(55, 13);
			this.label3.TabIndex = 16;
			this.label3.Text = "BandGap:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 171);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(38, 13);
			this.label6.TabIndex = 19;
			this.label6.Text = "ADC5:";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 196);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(38, 13);
			this.label7.TabIndex = 20;
			this.label7.Text = "ADC4:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(12, 221);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(38, 13);
			this.label8.TabIndex = 21;
			this.label8.Text = "ADC3:";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(12, 246);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(38, 13);
			this.label9.TabIndex = 22;
			this.label9.Text = "ADC2:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(12, 271);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(38, 13);
			this.label10.TabIndex = 23;
			this.label10.Text = "ADC1:";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(12, 296);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(38, 13);
			this.label11.TabIndex = 24;
			this.label11.Text = "ADC0:";
			// 
			// tbResult
			// 
			this.tbResult.Location = new System.Drawing.Point(366, 168);
			this.tbResult.Name = "tbResult";
			this.tbResult.Size = new System.Drawing.Size(100, 20);
			this.tbResult.TabIndex = 25;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(363, 152);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(35, 13);
			this.label12.TabIndex = 26;
			this.label12.Text = "result:";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(12, 9);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(38, 13);
			this.label13.TabIndex = 27;
			this.label13.Text = "AREF:";
			// 
			// tbAREF
			// 
			this.tbAREF.Location = new System.Drawing.Point(56, 6);
			this.tbAREF.Name = "tbAREF";
			this.tbAREF.Size = new System.Drawing.Size(83, 20);
			this.tbAREF.TabIndex = 28;
			this.tbAREF.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// textBox13
			// 
			this.textBox13.Location = new System.Drawing.Point(81, 68);
			this.textBox13.Name = "textBox13";
			this.textBox13.ReadOnly = true;
			this.textBox13.Size = new System.Drawing.Size(58, 20);
			this.textBox13.TabIndex = 30;
			this.textBox13.Text = "0.0";
			// 
			// pbConnected1
			// 
			this.pbConnected1.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected1.Image")));
			this.pbConnected1.Location = new System.Drawing.Point(138, 48);
			this.pbConnected1.Name = "pbConnected1";
			this.pbConnected1.Size = new System.Drawing.Size(90, 9);
			this.pbConnected1.TabIndex = 31;
			this.pbConnected1.TabStop = false;
			// 
			// pbConnected2
			// 
			this.pbConnected2.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected2.Image")));
			this.pbConnected2.Location = new System.Drawing.Point(138, 73);
			this.pbConnected2.Name = "pbConnected2";
			this.pbConnected2.Size = new System.Drawing.Size(90, 9);
			this.pbConnected2.TabIndex = 32;
			this.pbConnected2.TabStop = false;
			// 
			// pbConnected3
			// 
			this.pbConnected3.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected3.Image")));
			this.pbConnected3.Location = new System.Drawing.Point(138, 98);
			this.pbConnected3.Name = "pbConnected3";
			this.pbConnected3.Size = new System.Drawing.Size(90, 9);
			this.pbConnected3.TabIndex = 33;
			this.pbConnected3.TabStop = false;
			// 
			// pbConnected6
			// 
			this.pbConnected6.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected6.Image")));
			this.pbConnected6.Location = new System.Drawing.Point(138, 173);
			this.pbConnected6.Name = "pbConnected6";
			this.pbConnected6.Size = new System.Drawing.Size(90, 9);
			this.pbConnected6.TabIndex = 36;
			this.pbConnected6.TabStop = false;
			// 
			// pbConnected7
			// 
			this.pbConnected7.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected7.Image")));
			this.pbConnected7.Location = new System.Drawing.Point(138, 198);
			this.pbConnected7.Name = "pbConnected7";
			this.pbConnected7.Size = new System.Drawing.Size(90, 9);
			this.pbConnected7.TabIndex = 37;
			this.pbConnected7.TabStop = false;
			// 
			// pbConnected8
			// 
			this.pbConnected8.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected8.Image")));
			this.pbConnected8.Location = new System.Drawing.Point(138, 223);
			this.pbConnected8.Name = "pbConnected8";
			this.pbConnected8.Size = new System.Drawing.Size(90, 9);
			this.pbConnected8.TabIndex = 38;
			this.pbConnected8.TabStop = false;
			// 
			// pbConnected9
			// 
			this.pbConnected9.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected9.Image")));
			this.pbConnected9.Location = new System.Drawing.Point(138, 248);
			this.pbConnected9.Name = "pbConnected9";
			this.pbConnected9.Size = new System.Drawing.Size(90, 9);
			this.pbConnected9.TabIndex = 39;
			this.pbConnected9.TabStop = false;
			// 
			// pbConnected10
			// 
			this.pbConnected10.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected10.Image")));
			this.pbConnected10.Location = new System.Drawing.Point(138, 273);
			this.pbConnected10.Name = "pbConnected10";
			this.pbConnected10.Size = new System.Drawing.Size(90, 9);
			this.pbConnected10.TabIndex = 40;
			this.pbConnected10.TabStop = false;
			// 
			// pbConnected11
			// 
			this.pbConnected11.Image = ((System.Drawing.Image)(resources.GetObject("pbConnected11.Image")));
			this.pbConnected11.Location = new System.Drawing.Point(138, 298);
			this.pbConnected11.Name = "pbConnected11";
			this.pbConnected11.Size = new System.Drawing.Size(90, 9);
			this.pbConnected11.TabIndex = 41;
			this.pbConnected11.TabStop = false;
			// 
			// pictureBox13
			// 
			this.pictureBox13.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox13.Image")));
			this.pictureBox13.Location = new System.Drawing.Point(278, 175);
			this.pictureBox13.Name = "pictureBox13";
			this.pictureBox13.Size = new System.Drawing.Size(87, 9);
			this.pictureBox13.TabIndex = 42;
			this.pictureBox13.TabStop = false;
			// 
			// pbNotConnected1
			// 
			this.pbNotConnected1.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected1.Image")));
			this.pbNotConnected1.Location = new System.Drawing.Point(138, 48);
			this.pbNotConnected1.Name = "pbNotConnected1";
			this.pbNotConnected1.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected1.TabIndex = 43;
			this.pbNotConnected1.TabStop = false;
			// 
			// pbNotConnected2
			// 
			this.pbNotConnected2.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected2.Image")));
			this.pbNotConnected2.Location = new System.Drawing.Point(138, 73);
			this.pbNotConnected2.Name = "pbNotConnected2";
			this.pbNotConnected2.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected2.TabIndex = 44;
			this.pbNotConnected2.TabStop = false;
			// 
			// pbNotConnected3
			// 
			this.pbNotConnected3.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected3.Image")));
			this.pbNotConnected3.Location = new System.Drawing.Point(138, 98);
			this.pbNotConnected3.Name = "pbNotConnected3";
			this.pbNotConnected3.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected3.TabIndex = 45;
			this.pbNotConnected3.TabStop = false;
			// 
			// pbNotConnected6
			// 
			this.pbNotConnected6.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected6.Image")));
			this.pbNotConnected6.Location = new System.Drawing.Point(138, 173);
			this.pbNotConnected6.Name = "pbNotConnected6";
			this.pbNotConnected6.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected6.TabIndex = 49;
			this.pbNotConnected6.TabStop = false;
			// 
			// pbNotConnected10
			// 
			this.pbNotConnected10.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected10.Image")));
			this.pbNotConnected10.Location = new System.Drawing.Point(138, 273);
			this.pbNotConnected10.Name = "pbNotConnected10";
			this.pbNotConnected10.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected10.TabIndex = 50;
			this.pbNotConnected10.TabStop = false;
			// 
			// pbNotConnected11
			// 
			this.pbNotConnected11.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected11.Image")));
			this.pbNotConnected11.Location = new System.Drawing.Point(138, 298);
			this.pbNotConnected11.Name = "pbNotConnected11";
			this.pbNotConnected11.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected11.TabIndex = 51;
			this.pbNotConnected11.TabStop = false;
			// 
			// pbNotConnected7
			// 
			this.pbNotConnected7.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected7.Image")));
			this.pbNotConnected7.Location = new System.Drawing.Point(138, 198);
			this.pbNotConnected7.Name = "pbNotConnected7";
			this.pbNotConnected7.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected7.TabIndex = 52;
			this.pbNotConnected7.TabStop = false;
			// 
			// pbNotConnected8
			// 
			this.pbNotConnected8.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected8.Image")));
			this.pbNotConnected8.Location = new System.Drawing.Point(138, 223);
			this.pbNotConnected8.Name = "pbNotConnected8";
			this.pbNotConnected8.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected8.TabIndex = 53;
			this.pbNotConnected8.TabStop = false;
			// 
			// pbNotConnected9
			// 
			this.pbNotConnected9.Image = ((System.Drawing.Image)(resources.GetObject("pbNotConnected9.Image")));
			this.pbNotConnected9.Location = new System.Drawing.Point(138, 248);
			this.pbNotConnected9.Name = "pbNotConnected9";
			this.pbNotConnected9.Size = new System.Drawing.Size(90, 9);
			this.pbNotConnected9.TabIndex = 54;
			this.pbNotConnected9.TabStop = false;
			// 
			// tbState
			// 
			this.tbState.BackColor = System.Drawing.SystemColors.Window;
			this.tbState.Location = new System.Drawing.Point(15, 363);
			this.tbState.Multiline = true;
			this.tbState.Name = "tbState";
			this.tbState.ReadOnly = true;
			this.tbState.Size = new System.Drawing.Size(377, 100);
			this.tbState.TabIndex = 55;
			// 
			// tbAVcc
			// 
			this.tbAVcc.Location = new System.Drawing.Point(197, 6);
			this.tbAVcc.Name = "tbAVcc";
			this.tbAVcc.Size = new System.Drawing.Size(83, 20);
			this.tbAVcc.TabIndex = 57;
			this.tbAVcc.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tb_KeyUp);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(153, 9);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(36, 13);
			this.label14.TabIndex = 56;
			this.label14.Text = "AVcc:";
			// 
			// ADCConverter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(485, 472);
			this.Controls.Add(this.tbAVcc);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.tbState);
			this.Controls.Add(this.pbNotConnected9);
			this.Controls.Add(this.pbNotConnected8);
			this.Controls.Add(this.pbNotConnected7);
			this.Controls.Add(this.pbNotConnected11);
			this.Controls.Add(this.pbNotConnected10);
			this.Controls.Add(this.pbNotConnected6);
			this.Controls.Add(this.pbNotConnected3);
			this.Controls.Add(this.pbNotConnected2);
			this.Controls.Add(this.pbNotConnected1);
			this.Controls.Add(this.pictureBox13);
			this.Controls.Add(this.pbConnected11);
			this.Controls.Add(this.pbConnected10);
			this.Controls.Add(this.pbConnected9);
			this.Controls.Add(this.pbConnected8);
			this.Controls.Add(this.pbConnected7);
			this.Controls.Add(this.pbConnected6);
			this.Controls.Add(this.pbConnected3);
			this.Controls.Add(this.pbConnected2);
			this.Controls.Add(this.pbConnected1);
			this.Controls.Add(this.textBox13);
			this.Controls.Add(this.tbAREF);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.tbResult);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbADC0);
			this.Controls.Add(this.tbADC1);
			this.Controls.Add(this.tbADC2);
			this.Controls.Add(this.tbADC3);
			this.Controls.Add(this.tbADC4);
			this.Controls.Add(this.tbADC5);
			this.Controls.Add(this.tbBandGap);
			this.Controls.Add(this.tbTemperature);
			this.Controls.Add(this.pbInputMux);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "ADCConverter";
			this.Text = "AnalogDigitalConverter";
			this.Load += new System.EventHandler(this.AnalogDigitalConverter_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ADCConverter_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.pbInputMux)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbConnected11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox13)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected10)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected11)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNotConnected9)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.PictureBox pbInputMux;
		private System.Windows.Forms.TextBox tbTemperature;
		private System.Windows.Forms.TextBox tbBandGap;
		private System.Windows.Forms.TextBox tbADC5;
		private System.Windows.Forms.TextBox tbADC4;
		private System.Windows.Forms.TextBox tbADC3;
		private System.Windows.Forms.TextBox tbADC2;
		private System.Windows.Forms.TextBox tbADC1;
		private System.Windows.Forms.TextBox tbADC0;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox tbResult;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox tbAREF;
		private System.Windows.Forms.TextBox textBox13;
		private System.Windows.Forms.PictureBox pbConnected1;
		private System.Windows.Forms.PictureBox pbConnected2;
		private System.Windows.Forms.PictureBox pbConnected3;
		private System.Windows.Forms.PictureBox pbConnected6;
		private System.Windows.Forms.PictureBox pbConnected7;
		private System.Windows.Forms.PictureBox pbConnected8;
		private System.Windows.Forms.PictureBox pbConnected9;
		private System.Windows.Forms.PictureBox pbConnected10;
		private System.Windows.Forms.PictureBox pbConnected11;
		private System.Windows.Forms.PictureBox pictureBox13;
		private System.Windows.Forms.PictureBox pbNotConnected1;
		private System.Windows.Forms.PictureBox pbNotConnected2;
		private System.Windows.Forms.PictureBox pbNotConnected3;
		private System.Windows.Forms.PictureBox pbNotConnected6;
		private System.Windows.Forms.PictureBox pbNotConnected10;
		private System.Windows.Forms.PictureBox pbNotConnected11;
		private System.Windows.Forms.PictureBox pbNotConnected7;
		private System.Windows.Forms.PictureBox pbNotConnected8;
		private System.Windows.Forms.PictureBox pbNotConnected9;
		private System.Windows.Forms.TextBox tbState;
		private System.Windows.Forms.TextBox tbAVcc;
		private System.Windows.Forms.Label label14;
	}
}
