/*
 * Lets the user choose the backup file and reports the choice through two public fields. ruta is
 * shown in the text box when the form loads and is rewritten from the box on Siguiente. salida is
 * 1 for Siguiente, 2 for Atras and 0 for a confirmed Cancelar.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Asistente_importacion_lannotor2
{
	/// <summary>
	/// Choosing the backup (.zip) to import.
	/// </summary>
	public class Asistente2 : Form
	{
		public int salida;

		/// <summary>
		/// Set this before the form loads, so that Load puts an earlier choice back in the box.
		/// </summary>
		public string ruta = "";

		private IContainer components = null;

		private TextBox textBox1;

		private Button examinar;

		private OpenFileDialog openFileDialog1;

		private Label label2;

		private Button atras;

		private Button cancelar;

		private Button siguiente;

		private Panel panel1;

		private Label label1;

		private PictureBox pictureBox1;

		public Asistente2()
		{
			InitializeComponent();
		}

		private void cancelar_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show("Esta seguro que quiere cancelar la importación", "Atención", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}
			salida = 0;
			Close();
		}

		private void Asistente2_Load(object sender, EventArgs e)
		{
			textBox1.Text = ruta;
		}

		private void examinar_Click(object sender, EventArgs e)
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				textBox1.Text = openFileDialog1.FileName;
			}
		}

		private void siguiente_Click(object sender, EventArgs e)
		{
			ruta = textBox1.Text;
			// Only existence is checked, not the .zip extension, because the box can be typed
			// into. A missing file keeps the form open with salida unchanged, but ruta keeps the
			// rejected text.
			if (!System.IO.File.Exists(ruta))
			{
				MessageBox.Show("No se encuentra el fichero " + ruta, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			salida = 1;
			Close();
		}

		private void atras_Click(object sender, EventArgs e)
		{
			salida = 2;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Asistente2));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.examinar = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.label2 = new System.Windows.Forms.Label();
			this.atras = new System.Windows.Forms.Button();
			this.cancelar = new System.Windows.Forms.Button();
			this.siguiente = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(40, 160);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(360, 20);
			this.textBox1.TabIndex = 23;
			// 
			// examinar
			// 
			this.examinar.Location = new System.Drawing.Point(410, 158);
			this.examinar.Name = "examinar";
			this.examinar.Size = new System.Drawing.Size(82, 24);
			this.examinar.TabIndex = 24;
			this.examinar.Text = "Examinar...";
			this.examinar.UseVisualStyleBackColor = true;
			this.examinar.Click += new System.EventHandler(this.examinar_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Copias de seguridad (*.zip)|*.zip";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(37, 130);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(440, 17);
			this.label2.TabIndex = 22;
			this.label2.Text = "Indique el fichero de copia de seguridad que desea importar.";
			// 
			// atras
			// 
			this.atras.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.atras.Location = new System.Drawing.Point(139, 234);
			this.atras.Name = "atras";
			this.atras.Size = new System.Drawing.Size(110, 24);
			this.atras.TabIndex = 21;
			this.atras.Text = "< Atras";
			this.atras.UseVisualStyleBackColor = true;
			this.atras.Click += new System.EventHandler(this.atras_Click);
			// 
			// cancelar
			// 
			this.cancelar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cancelar.Location = new System.Drawing.Point(413, 234);
			this.cancelar.Name = "cancelar";
			this.cancelar.Size = new System.Drawing.Size(79, 24);
			this.cancelar.TabIndex = 20;
			this.cancelar.Text = "Cancelar";
			this.cancelar.UseVisualStyleBackColor = true;
			this.cancelar.Click += new System.EventHandler(this.cancelar_Click);
			// 
			// siguiente
			// 
			this.siguiente.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.siguiente.Location = new System.Drawing.Point(270, 234);
			this.siguiente.Name = "siguiente";
			this.siguiente.Size = new System.Drawing.Size(110, 24);
			this.siguiente.TabIndex = 19;
			this.siguiente.Text = "Siguiente >";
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
			this.label1.Size = new System.Drawing.Size(300, 20);
			this.label1.TabIndex = 1;
			this.label1.Text = "Elegir la copia de seguridad";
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
			// Asistente2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(519, 289);
			this.ControlBox = false;
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.examinar);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.atras);
			this.Controls.Add(this.cancelar);
			this.Controls.Add(this.siguiente);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Asistente2";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "LANNOTOR";
			this.Load += new System.EventHandler(this.Asistente2_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
