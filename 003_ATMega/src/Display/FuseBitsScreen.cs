/*
 * Shows each FuseBits.Bits value as a check box, ticked when FuseBits reports that fuse as
 * programmed. On Ok, every box's state is passed to ProgramFuse on a new FuseBits. Both directions
 * reach a box through Box, so the check-box names must match the enum names.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ATMega.Display
{
    /// <summary>
    /// Shows the fuse bits as check boxes, one group per fuse byte; a checked box is a programmed
    /// fuse. Ok writes the boxes back to FuseBits.
    /// </summary>
    public class FuseBitsScreen : Form
    {
        private IContainer components = null;
        private Button btnCancel;
        private GroupBox groupBox1;
        private CheckBox cbCKSEL0;
        private CheckBox cbCKSEL1;
        private CheckBox cbCKSEL2;
        private CheckBox cbCKSEL3;
        private CheckBox cbSUT0;
        private CheckBox cbSUT1;
        private CheckBox cbCKOUT;
        private CheckBox cbCKDIV8;
        private GroupBox groupBox2;
        private CheckBox cbBOOTRST;
        private CheckBox cbBOOTSZ0;
        private CheckBox cbBOOTSZ1;
        private CheckBox cbEESAVE;
        private CheckBox cbWDTON;
        private CheckBox cbSPIEN;
        private CheckBox cbDWEN;
        private CheckBox cbRSTDISBL;
        private GroupBox groupBox3;
        private CheckBox cbBODLEVEL0;
        private CheckBox cbBODLEVEL1;
        private CheckBox cbBODLEVEL2;
        private Button btnOk;

        private DeviceManager deviceManager;        
        public FuseBitsScreen(DeviceManager deviceManager)
        {
            // The boxes must exist before the loop below looks them up, so InitializeComponent
            // runs first.
            InitializeComponent();
            this.deviceManager = deviceManager;
            foreach (FuseBits.Bits fuse in Enum.GetValues(typeof(FuseBits.Bits)))
                Box(fuse).Checked = FuseBits.IsFuseProgrammed(fuse);
        }

        /// <summary>
        /// Builds the control name from "cb" plus the enum name, so CKDIV8 finds cbCKDIV8. The
        /// search also looks inside the group boxes, and [0] throws when no control has that name.
        /// </summary>
        private CheckBox Box(FuseBits.Bits fuse)
        {
            return (CheckBox)Controls.Find("cb" + fuse, true)[0];
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FuseBitsScreen));
            this.btnCancel = new Button();
            this.groupBox1 = new GroupBox();
            this.cbCKSEL0 = new CheckBox();
            this.cbCKSEL1 = new CheckBox();
            this.cbCKSEL2 = new CheckBox();
            this.cbCKSEL3 = new CheckBox();
            this.cbSUT0 = new CheckBox();
            this.cbSUT1 = new CheckBox();
            this.cbCKOUT = new CheckBox();
            this.cbCKDIV8 = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.cbBOOTRST = new CheckBox();
            this.cbBOOTSZ0 = new CheckBox();
            this.cbBOOTSZ1 = new CheckBox();
            this.cbEESAVE = new CheckBox();
            this.cbWDTON = new CheckBox();
            this.cbSPIEN = new CheckBox();
            this.cbDWEN = new CheckBox();
            this.cbRSTDISBL = new CheckBox();
            this.groupBox3 = new GroupBox();
            this.cbBODLEVEL0 = new CheckBox();
            this.cbBODLEVEL1 = new CheckBox();
            this.cbBODLEVEL2 = new CheckBox();
            this.btnOk = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(345, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbCKSEL0);
            this.groupBox1.Controls.Add(this.cbCKSEL1);
            this.groupBox1.Controls.Add(this.cbCKSEL2);
            this.groupBox1.Controls.Add(this.cbCKSEL3);
            this.groupBox1.Controls.Add(this.cbSUT0);
            this.groupBox1.Controls.Add(this.cbSUT1);
            this.groupBox1.Controls.Add(this.cbCKOUT);
            this.groupBox1.Controls.Add(this.cbCKDIV8);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(132, 207);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Fuse Low Byte";
            // 
            // cbCKSEL0
            // 
            this.cbCKSEL0.AutoSize = true;
            this.cbCKSEL0.Location = new Point(6, 180);
            this.cbCKSEL0.Name = "cbCKSEL0";
            this.cbCKSEL0.Size = new Size(66, 17);
            this.cbCKSEL0.TabIndex = 10;
            this.cbCKSEL0.Text = "CKSEL0";
            this.cbCKSEL0.UseVisualStyleBackColor = true;
            // 
            // cbCKSEL1
            // 
            this.cbCKSEL1.AutoSize = true;
            this.cbCKSEL1.Location = new Point(6, 157);
            this.cbCKSEL1.Name = "cbCKSEL1";
            this.cbCKSEL1.Size = new Size(66, 17);
            this.cbCKSEL1.TabIndex = 9;
            this.cbCKSEL1.Text = "CKSEL1";
            this.cbCKSEL1.UseVisualStyleBackColor = true;
            // 
            // cbCKSEL2
            // 
            this.cbCKSEL2.AutoSize = true;
            this.cbCKSEL2.Location = new Point(6, 134);
            this.cbCKSEL2.Name = "cbCKSEL2";
            this.cbCKSEL2.Size = new Size(66, 17);
            this.cbCKSEL2.TabIndex = 8;
            this.cbCKSEL2.Text = "CKSEL2";
            this.cbCKSEL2.UseVisualStyleBackColor = true;
            // 
            // cbCKSEL3
            // 
            this.cbCKSEL3.AutoSize = true;
            this.cbCKSEL3.Location = new Point(6, 111);
            this.cbCKSEL3.Name = "cbCKSEL3";
            this.cbCKSEL3.Size = new Size(66, 17);
            this.cbCKSEL3.TabIndex = 7;
            this.cbCKSEL3.Text = "CKSEL3";
            this.cbCKSEL3.UseVisualStyleBackColor = true;
            // 
            // cbSUT0
            // 
            this.cbSUT0.AutoSize = true;
            this.cbSUT0.Location = new Point(6, 88);
            this.cbSUT0.Name = "cbSUT0";
            this.cbSUT0.Size = new Size(54, 17);
            this.cbSUT0.TabIndex = 6;
            this.cbSUT0.Text = "SUT0";
            this.cbSUT0.UseVisualStyleBackColor = true;
            // 
            // cbSUT1
            // 
            this.cbSUT1.AutoSize = true;
            this.cbSUT1.Location = new Point(6, 65);
            this.cbSUT1.Name = "cbSUT1";
            this.cbSUT1.Size = new Size(54, 17);
            this.cbSUT1.TabIndex = 5;
            this.cbSUT1.Text = "SUT1";
            this.cbSUT1.UseVisualStyleBackColor = true;
            // 
            // cbCKOUT
            // 
            this.cbCKOUT.AutoSize = true;
            this.cbCKOUT.Location = new Point(6, 42);
            this.cbCKOUT.Name = "cbCKOUT";
            this.cbCKOUT.Size = new Size(63, 17);
            this.cbCKOUT.TabIndex = 4;
            this.cbCKOUT.Text = "CKOUT";
            this.cbCKOUT.UseVisualStyleBackColor = true;
            // 
            // cbCKDIV8
            // 
            this.cbCKDIV8.AutoSize = true;
            this.cbCKDIV8.Location = new Point(6, 19);
            this.cbCKDIV8.Name = "cbCKDIV8";
            this.cbCKDIV8.Size = new Size(64, 17);
            this.cbCKDIV8.TabIndex = 3;
            this.cbCKDIV8.Text = "CKDIV8";
            this.cbCKDIV8.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbBOOTRST);
            this.groupBox2.Controls.Add(this.cbBOOTSZ0);
            this.groupBox2.Controls.Add(this.cbBOOTSZ1);
            this.groupBox2.Controls.Add(this.cbEESAVE);
            this.groupBox2.Controls.Add(this.cbWDTON);
            this.groupBox2.Controls.Add(this.cbSPIEN);
            this.groupBox2.Controls.Add(this.cbDWEN);
            this.groupBox2.Controls.Add(this.cbRSTDISBL);
            this.groupBox2.Location = new Point(150, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(132, 207);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Fuse High Byte";
            // 
            // cbBOOTRST
            // 
            this.cbBOOTRST.AutoSize = true;
            this.cbBOOTRST.Location = new Point(6, 180);
            this.cbBOOTRST.Name = "cbBOOTRST";
            this.cbBOOTRST.Size = new Size(78, 17);
            this.cbBOOTRST.TabIndex = 10;
            this.cbBOOTRST.Text = "BOOTRST";
            this.cbBOOTRST.UseVisualStyleBackColor = true;
            // 
            // cbBOOTSZ0
            // 
            this.cbBOOTSZ0.AutoSize = true;
            this.cbBOOTSZ0.Location = new Point(6, 157);
            this.cbBOOTSZ0.Name = "cbBOOTSZ0";
            this.cbBOOTSZ0.Size = new Size(76, 17);
            this.cbBOOTSZ0.TabIndex = 9;
            this.cbBOOTSZ0.Text = "BOOTSZ0";
            this.cbBOOTSZ0.UseVisualStyleBackColor = true;
            // 
            // cbBOOTSZ1
            // 
            this.cbBOOTSZ1.AutoSize = true;
            this.cbBOOTSZ1.Location = new Point(6, 134);
            this.cbBOOTSZ1.Name = "cbBOOTSZ1";
            this.cbBOOTSZ1.Size = new Size(76, 17);
            this.cbBOOTSZ1.TabIndex = 8;
            this.cbBOOTSZ1.Text = "BOOTSZ1";
            this.cbBOOTSZ1.UseVisualStyleBackColor = true;
            // 
            // cbEESAVE
            // 
            this.cbEESAVE.AutoSize = true;
            this.cbEESAVE.Location = new Point(6, 111);
            this.cbEESAVE.Name = "cbEESAVE";
            this.cbEESAVE.Size = new Size(68, 17);
            this.cbEESAVE.TabIndex = 7;
            this.cbEESAVE.Text = "EESAVE";
            this.cbEESAVE.UseVisualStyleBackColor = true;
            // 
            // cbWDTON
            // 
            this.cbWDTON.AutoSize = true;
            this.cbWDTON.Location = new Point(6, 88);
            this.cbWDTON.Name = "cbWDTON";
            this.cbWDTON.Size = new Size(68, 17);
            this.cbWDTON.TabIndex = 6;
            this.cbWDTON.Text = "WDTON";
            this.cbWDTON.UseVisualStyleBackColor = true;
            // 
            // cbSPIEN
            // 
            this.cbSPIEN.AutoSize = true;
            this.cbSPIEN.Location = new Point(6, 65);
            this.cbSPIEN.Name = "cbSPIEN";
            this.cbSPIEN.Size = new Size(58, 17);
            this.cbSPIEN.TabIndex = 5;
            this.cbSPIEN.Text = "SPIEN";
            this.cbSPIEN.UseVisualStyleBackColor = true;
            // 
            // cbDWEN
            // 
            this.cbDWEN.AutoSize = true;
            this.cbDWEN.Location = new Point(6, 42);
            this.cbDWEN.Name = "cbDWEN";
            this.cbDWEN.Size = new Size(60, 17);
            this.cbDWEN.TabIndex = 4;
            this.cbDWEN.Text = "DWEN";
            this.cbDWEN.UseVisualStyleBackColor = true;
            // 
            // cbRSTDISBL
            // 
            this.cbRSTDISBL.AutoSize = true;
            this.cbRSTDISBL.Location = new Point(6, 19);
            this.cbRSTDISBL.Name = "cbRSTDISBL";
            this.cbRSTDISBL.Size = new Size(79, 17);
            this.cbRSTDISBL.TabIndex = 3;
            this.cbRSTDISBL.Text = "RSTDISBL";
            this.cbRSTDISBL.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbBODLEVEL0);
            this.groupBox3.Controls.Add(this.cbBODLEVEL1);
            this.groupBox3.Controls.Add(this.cbBODLEVEL2);
            this.groupBox3.Location = new Point(288, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(132, 207);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Extended Fuse Byte";
            // 
            // cbBODLEVEL0
            // 
            this.cbBODLEVEL0.AutoSize = true;
            this.cbBODLEVEL0.Location = new Point(6, 65);
            this.cbBODLEVEL0.Name = "cbBODLEVEL0";
            this.cbBODLEVEL0.Size = new Size(88, 17);
            this.cbBODLEVEL0.TabIndex = 8;
            this.cbBODLEVEL0.Text = "BODLEVEL0";
            this.cbBODLEVEL0.UseVisualStyleBackColor = true;
            // 
            // cbBODLEVEL1
            // 
            this.cbBODLEVEL1.AutoSize = true;
            this.cbBODLEVEL1.Location = new Point(6, 42);
            this.cbBODLEVEL1.Name = "cbBODLEVEL1";
            this.cbBODLEVEL1.Size = new Size(88, 17);
            this.cbBODLEVEL1.TabIndex = 4;
            this.cbBODLEVEL1.Text = "BODLEVEL1";
            this.cbBODLEVEL1.UseVisualStyleBackColor = true;
            // 
            // cbBODLEVEL2
            // 
            this.cbBODLEVEL2.AutoSize = true;
            this.cbBODLEVEL2.Location = new Point(6, 19);
            this.cbBODLEVEL2.Name = "cbBODLEVEL2";
            this.cbBODLEVEL2.Size = new Size(88, 17);
            this.cbBODLEVEL2.TabIndex = 3;
            this.cbBODLEVEL2.Text = "BODLEVEL2";
            this.cbBODLEVEL2.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(264, 236);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "&Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // FuseBitsScreen
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(434, 271);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FuseBits";
            this.Text = "Fuse bits";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            FuseBits fuseBits = new FuseBits();
            foreach (FuseBits.Bits fuse in Enum.GetValues(typeof(FuseBits.Bits)))
                fuseBits.ProgramFuse(fuse, Box(fuse).Checked ? FuseBits.State.PROGRAMMED : FuseBits.State.UNPROGRAMMED);
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
