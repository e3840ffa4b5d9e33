/*
 * Shows the closing screen, saying the database was imported, with a single Finalizar button that
 * closes it; it sets no result field and has no back or cancel button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	/// <summary>
	/// The last screen: the import is done.
	/// </summary>
	public class Asistente4 : Form
	{
		private IContainer components = null;

		private Label label2;

		private Button siguiente;

		private Panel panel1;

		private Label label1;

		private PictureBox pictureBox1;

		public Asistente4()
		{
			InitializeComponent();
		}

		private void siguiente_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Asistente4));
			this.label2 = new System.Windows.Forms.Label();
			this.siguiente = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(37, 130);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(410, 17);
			this.label2.TabIndex = 22;
			this.label2.Text = "La base de datos se ha importado y actualizado correctamente.";
			// 
			// siguiente
			// 
			this.siguiente.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.siguiente.Location = new System.Drawing.Point(382, 234);
			this.siguiente.Name = "siguiente";
			this.siguiente.Size = new System.Drawing.Size(110, 24);
			this.siguiente.TabIndex = 19;
			this.siguiente.Text = "Finalizar";
			this.siguiente.UseVisualStyleBackColor = true;
			this.siguiente.Click += new System.EventHandler(this.siguiente_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Location = new System.Drawing.Point(22, 21);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(479, 68);
			this.panel1.TabIndex = 18;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(15, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(220, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Importación finalizada";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(414, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(43, 41);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// Asistente4
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(519, 289);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.siguiente);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Asistente4";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "LANNOTOR";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
