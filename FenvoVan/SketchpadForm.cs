using System.Windows.Forms;

using System;
using Microsoft.Ink;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace FenvoVan
{
	public class SketchpadForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button loadImageButton;
		private Microsoft.Ink.InkPicture inkPicture1;
		private System.Windows.Forms.Button saveImageButton;
		private System.Windows.Forms.Button cancelImageButton;
	    private byte[] bytes = null;
		private Stream stream = null;
		private MemoryStream memStream = null;

		private System.ComponentModel.Container components = null;
        private Image retImage = null;
        static Guid guidImage = new Guid("{1C3F0F7E-9C28-4797-9223-509AEE627A13}");


        //
        // constructor
        //
		public SketchpadForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}




		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.loadImageButton = new System.Windows.Forms.Button();
			this.inkPicture1 = new Microsoft.Ink.InkPicture();
			this.saveImageButton = new System.Windows.Forms.Button();
			this.cancelImageButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.inkPicture1)).BeginInit();
			this.SuspendLayout();
			// 
			// loadImageButton
			// 
			this.loadImageButton.BackColor = System.Drawing.Color.AliceBlue;
			this.loadImageButton.Location = new System.Drawing.Point(318, 291);
			this.loadImageButton.Name = "loadImageButton";
			this.loadImageButton.Size = new System.Drawing.Size(104, 32);
			this.loadImageButton.TabIndex = 0;
			this.loadImageButton.Text = "Load Image";
			this.loadImageButton.UseVisualStyleBackColor = false;
			this.loadImageButton.Click += new System.EventHandler(this.loadImageButton_Click);
			// 
			// inkPicture1
			// 
			this.inkPicture1.BackColor = System.Drawing.Color.White;
			this.inkPicture1.Location = new System.Drawing.Point(12, 12);
			this.inkPicture1.MarginX = int.MinValue;
			this.inkPicture1.MarginY = int.MinValue;
			this.inkPicture1.Name = "inkPicture1";
			this.inkPicture1.Size = new System.Drawing.Size(446, 262);
			this.inkPicture1.TabIndex = 5;
			// 
			// saveImageButton
			// 
			this.saveImageButton.BackColor = System.Drawing.Color.AliceBlue;
			this.saveImageButton.Location = new System.Drawing.Point(39, 291);
			this.saveImageButton.Name = "saveImageButton";
			this.saveImageButton.Size = new System.Drawing.Size(104, 32);
			this.saveImageButton.TabIndex = 6;
			this.saveImageButton.Text = "Save";
			this.saveImageButton.UseVisualStyleBackColor = false;
			this.saveImageButton.Click += new System.EventHandler(this.saveImageButton_Click);
			// 
			// cancelImageButton
			// 
			this.cancelImageButton.BackColor = System.Drawing.Color.AliceBlue;
			this.cancelImageButton.Location = new System.Drawing.Point(188, 291);
			this.cancelImageButton.Name = "cancelImageButton";
			this.cancelImageButton.Size = new System.Drawing.Size(97, 32);
			this.cancelImageButton.TabIndex = 7;
			this.cancelImageButton.Text = "Cancel";
			this.cancelImageButton.UseVisualStyleBackColor = false;
			this.cancelImageButton.Click += new System.EventHandler(this.cancelImageButton_Click);
			// 
			// SketchpadForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSkyBlue;
			this.ClientSize = new System.Drawing.Size(483, 331);
			this.Controls.Add(this.cancelImageButton);
			this.Controls.Add(this.saveImageButton);
			this.Controls.Add(this.inkPicture1);
			this.Controls.Add(this.loadImageButton);
			this.Name = "SketchpadForm";
			this.Text = "Cyrovio Forms Sketch Pad";
			((System.ComponentModel.ISupportInitialize)(this.inkPicture1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion






		/// <summary>
		/// Windows Forms and the ink controls need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new SketchpadForm());
		}



		/// <summary>
		/// Loads an image into the InkPicture control.
		/// </summary>
		private void loadImageButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			openFileDialog1.Filter = "Image files (*.bmp; *.gif; *.jpg; *.png)|*.bmp;*.gif;*.jpg;*.png"
				+ "|All files (*.*)|*.*";
			
			if ( openFileDialog1.ShowDialog() == DialogResult.OK )
			{
				try
				{
					// Image.FromFile keeps the file locked until the image is disposed, so the image it
					// replaces is disposed once the new one is in place.
					Image previousImage = inkPicture1.Image;
					inkPicture1.Image = System.Drawing.Image.FromFile(openFileDialog1.FileName);
					previousImage?.Dispose();
				}
				catch( Exception )
				{
					MessageBox.Show(this, "Unable to load the image file!", "Load Image Failed");
				}
				
			}

		} // end loadImageButton_Click

		 
 
		/// <summary>
		/// Save the ink with the bitmap behind it
		/// </summary>
		private void saveImageButton_Click(object sender, System.EventArgs e)
		{
            //Save the final ink to a GIF file.
			System.IO.FileStream fs = new System.IO.FileStream
				("tmpsketch.gif", System.IO.FileMode.Create);

			
			try {
				if ( inkPicture1.Image != null )
				{
					SaveInkImage( inkPicture1.Image, inkPicture1.Ink);
				}
				// The ink is saved after SaveInkImage runs, so the GIF carries the background
				// picture as an extended property when one was loaded.
				bytes = inkPicture1.Ink.Save(PersistenceFormat.Gif);
				fs.Write(bytes, 0, bytes.Length);
			}
			finally{
				fs.Close();
			}

			
			//Close the ink window.
			Application.Exit();
		}

            
		private void cancelImageButton_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Save the ink image in the ink's extended properties.
		/// </summary>
		private void SaveInkImage
			(System.Drawing.Image image, 
			Microsoft.Ink.Ink imgInk) 
		{
			memStream = new MemoryStream();
			//Save image as a stream of bytes
			image.Save(memStream, ImageFormat.Png);
			// ToArray returns only the PNG data written, not the stream's whole buffer.
			bytes = memStream.ToArray();
			// Add stores the PNG bytes under guidImage so they travel inside the saved ink and
			// GetInkImage can find them again by the same Guid.
			imgInk.ExtendedProperties.Add( 
				guidImage, 
				bytes);

		}

        /// <summary>
        /// Get the ink image from the ink's extended properties.
        /// </summary>
        private Image GetInkImage(Ink imgInk)
        {
            if ( imgInk.ExtendedProperties.Contains(guidImage) )
            {
				// The MemoryStream stays open because Image.FromStream needs its stream for as
				// long as the returned image is in use.
				bytes = (byte[])imgInk.ExtendedProperties[guidImage].Data;
				retImage = System.Drawing.Image.FromStream(new MemoryStream(bytes));
			}
			// When the Guid is absent, this returns whatever retImage already holds, which is null
			// until an image has once been read.
			return retImage;
		} // GetInkImage

	}   // SketchpadForm
} // namespace FenvoVan
