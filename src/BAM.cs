/*
 * Shows a cow that moos when the device is turned over and whose eyes follow the tilt. The
 * constructor counts the numbered moo sounds, loads the embedded images and starts a timer. Each
 * tick reads the gravity vector from the sensor, plays a random moo when the Y sign flips, and
 * moves the eyes. drawScreen composes every frame into an off-screen bitmap, then copies it to the
 * form. Mouse handlers drive a close button drawn at (20,20).
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Media;
using System.Reflection;
using System.Resources;

using GSensorSDK;

namespace Boîte_à_Meuh
{
	public class BAM : System.Windows.Forms.Form
	{

		HTCGSensor mySensor;
		GVector gvector;

		/// <summary>
		/// Sign of gravity Y treated as upright (+1); the cow moos when Y takes the opposite sign.
		/// </summary>
		double initialCowDir;
		/// <summary>
		/// Blocks repeated moos until the device returns upright.
		/// </summary>
		bool alreadyMooed;
		int maxMooFiles;

		string appPath;
		string appDir;

		Graphics gBuffer;
		Graphics g;

		Bitmap bmpBuffer;

		Bitmap laVache; 
		ImageAttributes iaLaVache;

		Bitmap yeuxVache;
		ImageAttributes iaYeuxVache;

		Bitmap close;
		ImageAttributes iaClose;
		
		Bitmap close2;
		ImageAttributes iaClose2;

		int yeuxOffsetX;
		int yeuxOffsetY;

		bool wantToClose = false;

		bool needToDraw = true;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Timer BAMTimer;

		public BAM()
		{
			InitializeComponent();

			appPath = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
			appDir = Path.GetDirectoryName(new Uri(appPath).LocalPath); 
			
		
			initialCowDir = 1;
 
			// Count the number of moo sounds in the program folder
			Boolean stop=false;
			// Stops at the first missing number: with meuh1 to meuh3 present, maxMooFiles ends at
			// 4, one past the last file.
			while(stop==false)
			{
				maxMooFiles = maxMooFiles + 1;
				if(!File.Exists(appDir+"\\meuh"+maxMooFiles+".wav"))
				{
					stop=true;
				}
			}

			// No meuh1.wav means no sounds, so the form closes before any image or graphics setup.
			if(maxMooFiles==1)
			{
				this.Close();
				return;
			}

			//General
			laVache = loadCompatibleBitmap("vache003.gif", false);
			// Each ImageAttributes makes the top-left pixel's colour transparent when its bitmap
			// is drawn.
			iaLaVache = getBGIA(laVache);

			yeuxVache = loadCompatibleBitmap("yeux_vache.jpg", false);
			iaYeuxVache = getBGIA(laVache);

			close = loadCompatibleBitmap("close.gif", false);
			iaClose = getBGIA(close);

			close2 = loadCompatibleBitmap("close2.gif", false);
			iaClose2 = getBGIA(close2);


			//Draw Stuff
			g = this.CreateGraphics();	

			// Off-screen buffer with the same size as the form, drawn into by drawScreen.
			bmpBuffer = new Bitmap(this.Width,this.Height);
			gBuffer = Graphics.FromImage(bmpBuffer);

			gBuffer.Clear(Color.White);

			//MotionCalc
			mySensor = new HTCGSensor();

			BAMTimer.Enabled = true;

			drawScreen();
		}
	
		private void meuh()
		{
			Random generator = new Random();

			// The upper bound is exclusive, so with maxMooFiles 4 this picks 1, 2 or 3.
			int meufi = generator.Next(1,maxMooFiles);
			
			SoundPlayer myPlayer = new SoundPlayer(appDir+"\\meuh"+meufi+".wav");
			myPlayer.Play();
		}

		private void button1_Click(object sender, System.EventArgs e){
			meuh();
		}

		private void BAMTimer_Tick(object sender, System.EventArgs e) {


			gvector = mySensor.GetGVector();
			gvector = gvector.Normalize();

			// Returning upright re-arms the moo.
			if(Math.Sign(gvector.Y) == initialCowDir && alreadyMooed == true)
			{
				alreadyMooed = false;
			}

			// Moos once per turn-over, only while armed.
			if(Math.Sign(gvector.Y) == -1*initialCowDir && alreadyMooed == false)
			{
				meuh();
				alreadyMooed = true;
			}

			int yeuxOxPrev = yeuxOffsetX;
			
			// Normalized X of 0.5 gives offset 5, drawing the eyes at x 214.
			yeuxOffsetX = Convert.ToInt32(gvector.X*10);
			
			int yeuxOyPrev = yeuxOffsetY;
			// Only a negative Y moves the eyes: Y -0.4 gives -6, so they are drawn at y 223.
			if(gvector.Y < 0)
			{
				yeuxOffsetY = Convert.ToInt32(gvector.Y*15);
			}
			else
			{
				yeuxOffsetY = 0;
			}

			// Redraws only after a mouse change or when the eyes move, not on every tick.
			if(needToDraw == true || yeuxOffsetX != yeuxOxPrev || yeuxOffsetY != yeuxOyPrev)
			{
				drawScreen();	
			}
		}

		/// <summary>
		/// Reads an embedded resource named namespace plus "." plus filename, redraws it onto a new
		/// bitmap cleared to black, and keys out its top-left colour only when bg is true.
		/// </summary>
		private Bitmap loadCompatibleBitmap(string filename, bool bg)
		{
			Type t = this.GetType();
            Assembly a = t.Assembly;

			System.IO.Stream s = a.GetManifestResourceStream(t.Namespace + "." + filename);
			
			Bitmap temp = new Bitmap(s);			
			s.Close();

			Color c = temp.GetPixel(0,0);
			

            Bitmap im = new Bitmap(temp.Size.Width, temp.Size.Height);
			Graphics dcNew = Graphics.FromImage(im);

			dcNew.Clear(Color.Black);	
			ImageAttributes iaTemp = new ImageAttributes();

			if(bg == true)
			{
				iaTemp.SetColorKey(c,c);
			}

			dcNew.DrawImage(temp, new Rectangle(0,0,im.Size.Width, im.Size.Height), 0, 0, temp.Size.Width, temp.Size.Height, GraphicsUnit.Pixel, iaTemp);
			dcNew.Dispose();

			temp.Dispose();

		
			return im;
		}

		private ImageAttributes getBGIA(Bitmap bitmap){

			Color bg = bitmap.GetPixel(0,0);
			ImageAttributes iaBG = new ImageAttributes();
			iaBG.SetColorKey(bg,bg);
			return iaBG;
		}

		private void BAM_Paint(object sender, System.Windows.Forms.PaintEventArgs e) 
		{
			drawScreen();	
		}

		private void drawScreen()
		{
			gBuffer.Clear(Color.White);
			
			if(yeuxVache != null)
			{
				// Eyes go first so the cow image, with its background keyed out, is drawn over
				// them.
				gBuffer.DrawImage(yeuxVache, 219-yeuxOffsetX, 229+yeuxOffsetY);
			}
			
			Rectangle destRect;
			destRect = new Rectangle(0,0,Width, Height);

			if(laVache != null)
			{
				gBuffer.DrawImage(laVache,destRect,0,0,Width,Height,GraphicsUnit.Pixel,iaLaVache);
			}

			// The pressed image close2 replaces close while the button is held.
			destRect = new Rectangle(20,20,close.Width,close.Height);
			
			if(wantToClose == true)
			{
				if(close2 != null)
				{
					gBuffer.DrawImage(close2,destRect,0,0,close2.Width,close2.Height, GraphicsUnit.Pixel, iaClose2);
				}
			}
			else
			{
				if(close != null)
				{
					gBuffer.DrawImage(close,destRect,0,0,close.Width,close.Height, GraphicsUnit.Pixel, iaClose);
				}
			}

			if(g != null)
			{
				// The finished frame reaches the screen in one copy.
				g.DrawImage(bmpBuffer,0,0);
			}

			needToDraw = false;
		}

		private void BAM_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Take screenshot
			if(e.KeyCode == Keys.Right)
			{   
				this.bmpBuffer.Save("screenshot", System.Drawing.Imaging.ImageFormat.Bmp);
			}
			if(e.KeyCode == Keys.Enter)
			{
				this.Close();	
			}

		}

		private void BAM_Load(object sender, System.EventArgs e)
		{

		}


		private void BAM_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Strict bounds: clicks exactly on the edge count as outside.
			if(e.X > 20 && e.Y > 20 && e.X < 20+close.Width && e.Y < 20 + close.Height)
			{
				wantToClose = true;
			}
			else
			{
				wantToClose=false;
			}
			needToDraw = true;
		}

		private void BAM_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Closes only when the press was on the button and the release is still inside it.
			if(wantToClose == true && e.X > 20 && e.Y > 20 && e.X < 20+close.Width && e.Y < 20 + close.Height)
			{
				this.Close();
			}
			wantToClose = false;
			needToDraw = true;
		}

		/// <summary>
		/// Also frees the timer, graphics objects and bitmaps made in the constructor.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				BAMTimer.Dispose();
				g?.Dispose();
				gBuffer?.Dispose();
				bmpBuffer?.Dispose();
				laVache?.Dispose();
				yeuxVache?.Dispose();
				close?.Dispose();
				close2?.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.BAMTimer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
	
			// 
			// BAMTimer
			// 
			this.BAMTimer.Interval = 40; //25 images par seconde
			this.BAMTimer.Tick += new System.EventHandler(this.BAMTimer_Tick);
			// 
			// BAM
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 588);
			this.Location = new System.Drawing.Point(0, 52);
			this.Name = "BAM";
			this.Text = "Boîte à Meuh";
			this.Load += new System.EventHandler(this.BAM_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BAM_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.BAM_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BAM_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BAM_MouseDown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BAM_KeyDown);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
