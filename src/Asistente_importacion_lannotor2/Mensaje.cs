/*
 * Shows a small wait notice with no buttons, no control box and no code that closes it, so
 * whatever shows it must also close it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	/// <summary>
	/// The notice Asistente3 shows while the import runs.
	/// </summary>
	public class Mensaje : Form
	{
		private IContainer components = null;

		private Label label1;

		public Mensaje()
		{
			InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(30, 35);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(330, 17);
			this.label1.TabIndex = 0;
			this.label1.Text = "Importando la base de datos, espere por favor...";
			// 
			// Mensaje
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(400, 90);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Mensaje";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "LANNOTOR";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
