/*
 * Captures a handwritten signature on an ink control and writes it to a GIF file, then ends the
 * application. Save first packs any background picture into the ink as PNG bytes under a fixed
 * key, so that the ink's GIF serialization carries it along with the strokes. Cancel exits without
 * writing anything. The bytes field is shared scratch state that the save handler and both image
 * helpers overwrite in turn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;
using System.IO;


namespace TalnoLor
{
	public class SignitureForm : System.Windows.Forms.Form
	{
        private Microsoft.Ink.InkPicture inkPicture1;
        private System.Windows.Forms.Button saveImageButton;
        private System.Windows.Forms.Button cancelImageButton;
	   
        /// <summary>
        /// Holds whichever array was produced last: PNG background bytes, GIF ink bytes, or bytes
        /// read back from the ink.
        /// </summary>
        private byte[] bytes = null;
        private Stream stream;
        private MemoryStream memStream = null;
        private Image retImage = null;

		private System.ComponentModel.Container components = null;

        public SignitureForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing)
				if (components != null) 
				{
					components.Dispose();
				}
			base.Dispose( disposing);
		}
        /// <summary>
        /// SaveInkImage and GetInkImage must share this key, or the stored background cannot be
        /// found again.
        /// </summary>
        static Guid guidImage = new Guid("{1C3F0F7E-9C28-4797-9223-509AEE627A13}");
		private void InitializeComponent()
		{
            this.inkPicture1 = new Microsoft.Ink.InkPicture();
            this.saveImageButton = new System.Windows.Forms.Button();
            this.cancelImageButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.inkPicture1)).BeginInit();
            this.SuspendLayout();
            // 
            // inkPicture1
            // 
            this.inkPicture1.BackColor = System.Drawing.Color.White;
            this.inkPicture1.Location = new System.Drawing.Point(12, 12);
            this.inkPicture1.MarginX = int.MinValue;
            this.inkPicture1.MarginY = int.MinValue;
            this.inkPicture1.Name = "inkPicture1";
            this.inkPicture1.Size = new System.Drawing.Size(391, 88);
            this.inkPicture1.TabIndex = 5;
            // 
            // saveImageButton
            // 
            this.saveImageButton.BackColor = System.Drawing.Color.AliceBlue;
            this.saveImageButton.Location = new System.Drawing.Point(70, 106);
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
            this.cancelImageButton.Location = new System.Drawing.Point(236, 106);
            this.cancelImageButton.Name = "cancelImageButton";
            this.cancelImageButton.Size = new System.Drawing.Size(97, 32);
            this.cancelImageButton.TabIndex = 7;
            this.cancelImageButton.Text = "Cancel";
            this.cancelImageButton.UseVisualStyleBackColor = false;
            this.cancelImageButton.Click += new System.EventHandler(this.cancelImageButton_Click);
            // 
            // SignitureForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.ClientSize = new System.Drawing.Size(410, 147);
            this.Controls.Add(this.cancelImageButton);
            this.Controls.Add(this.saveImageButton);
            this.Controls.Add(this.inkPicture1);
            this.Name = "SignitureForm";
            this.Text = "Cyrovio Forms Signiture";
            ((System.ComponentModel.ISupportInitialize)(this.inkPicture1)).EndInit();
            this.ResumeLayout(false);
        }
		/// <summary>
		/// Windows Forms and the COM-based ink control require a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new SignitureForm());
		}

        private void saveImageButton_Click(object sender, EventArgs e)
        {
            // Relative path, so the file lands in the current working directory. FileMode.Create
            // overwrites an earlier signature.
            FileStream fs = new FileStream("tmpsig.gif",FileMode.Create);
            try
            {
                if (inkPicture1.Image != null)
                {
                    SaveInkImage(inkPicture1.Image, inkPicture1.Ink);
                }
                // Saves the strokes, plus any extended property such as the stored background, as
                // GIF bytes. An empty signature still produces a file.
                bytes = inkPicture1.Ink.Save(PersistenceFormat.Gif);
                fs.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                fs.Close();    
            }            
            // Reached only after a successful write. If saving throws, the form stays open.
            Application.Exit();
        }

        private void cancelImageButton_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Reverse of GetInkImage: encodes the picture as PNG in memory and attaches it to the ink
        /// under guidImage.
        /// </summary>
        private void SaveInkImage(Image image, Ink imgInk)
        {
            memStream = new MemoryStream();
            image.Save(memStream, ImageFormat.Png);

            bytes = memStream.ToArray();
            // Attaching it to the ink is what lets the later Ink.Save output carry the background
            // with the strokes.
            imgInk.ExtendedProperties.Add(guidImage, bytes);
        }

        /// <summary>
        /// Reads the PNG stored by SaveInkImage back out of the ink's extended properties and
        /// decodes it.
        /// </summary>
        private Image GetInkImage(Ink imgInk)
        {
            //Check for an image associated with Ink
            if (imgInk.ExtendedProperties.Contains(guidImage))
            {
                //Get the image data and load it as Image
                bytes = (byte[])imgInk.ExtendedProperties[guidImage].Data;
                // The MemoryStream is left open because GDI+ may keep reading from it for as long
                // as the Image lives.
                retImage = Image.FromStream(new MemoryStream(bytes));
            }
            // Without a stored image this returns the last loaded one, or null.
            return retImage;
        }
	}
	
}
