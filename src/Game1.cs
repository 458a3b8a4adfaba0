/*
 * Holds the program entry point and the main loop. Main runs Go inside a catch-all. Any exception
 * that escapes is written to the first unused numbered crash file in the settings folder, shown to
 * the user, and e-mailed through Helpers.SendEmail if the user agrees. Go sets up globals and
 * options, opens the screen manager with a LoadScreen, and updates it with elapsed milliseconds
 * until its window closes.
 */
using SFML.Graphics;
using SFML.System;
using System;
using SFML.Window;

namespace privalia
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	class Game1 : IDisposable
	{
		/// <summary> The Screen Manager </summary>
		private ScreenManager screenManager;
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			using (Game1 game1 = new Game1())
			{
				try
				{
					game1.Go(args);
				}
				catch(Exception ex)
				{
					//format the exception
					string exMsg = "\"" + ex.ToString() + "\"";
					string fileName = string.Empty;
					// D4 pads the counter to four digits, so the names run crash0000.txt,
					// crash0001.txt and so on. If every name exists, fileName is left as the last
					// one tried.
					for (int i = 0; i < 16384; i++)
					{
						string paddedNumber = i.ToString("D4");
						fileName = System.IO.Path.Combine(StorageManager.GetSettingsDirectory(), string.Format("crash{0}.txt", paddedNumber));
						if (!System.IO.File.Exists(fileName))
							break;
					}
					
					//write the file
					if (!string.IsNullOrEmpty(fileName)) {
						Helpers.WriteTextFile(exMsg, fileName);
					}
					
					//prompt user to send bug report
					if (System.Windows.Forms.MessageBox.Show(Localization.Get("gametitle") + " has encountered a catastrophic error:\n\n" + exMsg + "\n\n\nSend this crash report to TeltavelGames.com?",
						Localization.Get("gametitle") + " Catastrophic Error",
						System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes) {
						
						//format subject line
						string subj = string.Format("[{0} crash]", Localization.Get("gametitle"));
						
						//attempt to send the message
						if(Helpers.SendEmail(subj, exMsg, null)) {
							System.Windows.Forms.MessageBox.Show("Message has been sent to TeltavelGames.com.\n\nAtom Zombie Smasher will now shut down.", "Message sent");
						}
					}
				}
			}
		}

		//start the game
		public void Go(string[] args)
		{
			Helpers.WriteLog("Starting game.", true);
			
			//check for mod launch command
			string modLaunchPath = string.Empty;
			Helpers.ParseCommandline(args, "-mod", out modLaunchPath);
			
			Globals.Initialize();
				
			Globals.optionsData = StorageManager.LoadOptions();
			
			this.screenManager = new ScreenManager(args);
			this.screenManager.AddScreen(new LoadScreen());
			
			long time = 0;
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
			stopwatch.Start();
			
				while (screenManager.App.IsOpen) {
					// Elapsed time is the gap since the previous pass in whole milliseconds, so
					// each Update gets the real frame time.
					int elapsedMs = (int)(stopwatch.ElapsedMilliseconds - time);
								
					time = stopwatch.ElapsedMilliseconds;
					screenManager.Update(elapsedMs);
				}
		}
		
		/// <summary>
		/// Called when the game is about to exit.
		/// </summary>
		public void Dispose()
		{
			// Disposal ends the whole process at once, so nothing runs after Main's using block
			// finishes.
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
}
