using System.Drawing;
namespace LordaTo.Update.Client
{
	partial class Form1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btn_select_source;
		private System.Windows.Forms.FolderBrowserDialog fbd_source;
		private System.Windows.Forms.FolderBrowserDialog fbd_update;
		private System.Windows.Forms.TextBox txt_source_path;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btn_update_select;
		private System.Windows.Forms.TextBox txt_update_path;
		private System.Windows.Forms.Button btn_update_run;
		private System.Windows.Forms.Button btn_restore;
		private System.Windows.Forms.Label lb_msg;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			label1 = new System.Windows.Forms.Label();
			btn_select_source = new System.Windows.Forms.Button();
			fbd_source = new System.Windows.Forms.FolderBrowserDialog();
			fbd_update = new System.Windows.Forms.FolderBrowserDialog();
			txt_source_path = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			btn_update_select = new System.Windows.Forms.Button();
			txt_update_path = new System.Windows.Forms.TextBox();
			btn_update_run = new System.Windows.Forms.Button();
			btn_restore = new System.Windows.Forms.Button();
			lb_msg = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(14, 44);
			label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(97, 15);
			label1.TabIndex = 0;
			label1.Text = "系统根目录：";
			// 
			// btn_select_source
			// 
			btn_select_source.BackColor = System.Drawing.Color.Transparent;
			btn_select_source.Location = new System.Drawing.Point(552, 38);
			btn_select_source.Margin = new System.Windows.Forms.Padding(4);
			btn_select_source.Name = "btn_select_source";
			btn_select_source.Size = new System.Drawing.Size(100, 29);
			btn_select_source.TabIndex = 1;
			btn_select_source.Text = "选择";
			btn_select_source.UseVisualStyleBackColor = false;
			btn_select_source.Click += new System.EventHandler(this.btn_select_source_Click);
			// 
			// txt_source_path
			// 
			txt_source_path.BackColor = System.Drawing.SystemColors.Control;
			txt_source_path.Location = new System.Drawing.Point(128, 39);
			txt_source_path.Margin = new System.Windows.Forms.Padding(4);
			txt_source_path.Name = "txt_source_path";
			txt_source_path.ReadOnly = true;
			txt_source_path.Size = new System.Drawing.Size(415, 25);
			txt_source_path.TabIndex = 2;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(14, 91);
			label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(97, 15);
			label2.TabIndex = 0;
			label2.Text = "更新包目录：";
			// 
			// btn_update_select
			// 
			btn_update_select.Location = new System.Drawing.Point(552, 85);
			btn_update_select.Margin = new System.Windows.Forms.Padding(4);
			btn_update_select.Name = "btn_update_select";
			btn_update_select.Size = new System.Drawing.Size(100, 29);
			btn_update_select.TabIndex = 1;
			btn_update_select.Text = "选择";
			btn_update_select.UseVisualStyleBackColor = true;
			btn_update_select.Click += new System.EventHandler(this.btn_update_select_Click);
			// 
			// txt_update_path
			// 
			txt_update_path.BackColor = System.Drawing.SystemColors.Control;
			txt_update_path.Location = new System.Drawing.Point(128, 86);
			txt_update_path.Margin = new System.Windows.Forms.Padding(4);
			txt_update_path.Name = "txt_update_path";
			txt_update_path.ReadOnly = true;
			txt_update_path.Size = new System.Drawing.Size(415, 25);
			txt_update_path.TabIndex = 2;
			// 
			// btn_update_run
			// 
			btn_update_run.Location = new System.Drawing.Point(128, 142);
			btn_update_run.Margin = new System.Windows.Forms.Padding(4);
			btn_update_run.Name = "btn_update_run";
			btn_update_run.Size = new System.Drawing.Size(173, 29);
			btn_update_run.TabIndex = 3;
			btn_update_run.Text = "更新并备份";
			btn_update_run.UseVisualStyleBackColor = true;
			btn_update_run.Click += new System.EventHandler(this.btn_update_run_Click);
			// 
			// btn_restore
			// 
			btn_restore.Location = new System.Drawing.Point(369, 142);
			btn_restore.Margin = new System.Windows.Forms.Padding(4);
			btn_restore.Name = "btn_restore";
			btn_restore.Size = new System.Drawing.Size(174, 29);
			btn_restore.TabIndex = 3;
			btn_restore.Text = "还原备份";
			btn_restore.UseVisualStyleBackColor = true;
			btn_restore.Click += new System.EventHandler(this.btn_restore_Click);
			// 
			// lb_msg
			// 
			lb_msg.AutoSize = true;
			lb_msg.Location = new System.Drawing.Point(14, 183);
			lb_msg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lb_msg.Name = "lb_msg";
			lb_msg.Size = new System.Drawing.Size(0, 15);
			lb_msg.TabIndex = 0;
			// 
			// Form1
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.SystemColors.ButtonHighlight;
			ClientSize = new System.Drawing.Size(677, 204);
			Controls.Add(btn_restore);
			Controls.Add(btn_update_run);
			Controls.Add(txt_update_path);
			Controls.Add(txt_source_path);
			Controls.Add(btn_update_select);
			Controls.Add(lb_msg);
			Controls.Add(label2);
			Controls.Add(btn_select_source);
			Controls.Add(label1);
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			Margin = new System.Windows.Forms.Padding(4);
			MaximizeBox = false;
			Name = "Form1";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "升级包更新工具";
			Load += new System.EventHandler(Form1_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
