/*
 * Keeps a fixed pool of 16384 particles that Initialize allocates once. Initialize must run before
 * Update, AddGenericParticle, Reset or Draw touch the array. New effects take the first inactive
 * slot, and every slot is updated and drawn each frame. Netbook mode blocks adding and drawing,
 * but updates still run.
 */
using System;

namespace privalia
{
	/// <summary> Manages in-game particles. </summary>
	public static class ParticleManager
	{
		static float randomAngle {
			get {
				// Returns a new random value from RandFloat(-6f, 6f) on each read.
				return Helpers.RandFloat(-6f, 6f);
			}
		}
		
		//max particles on screen
		private const int MAXPARTICLES = 16384;
		
		/// <summary> The particle array </summary>
		static Particle[] particles;
		
		/// <summary>
		/// Initializes the particle manager. Call on startup.
		/// </summary>
		public static void Initialize()
		{
			particles = new Particle[MAXPARTICLES];
			for (int i = 0; i < MAXPARTICLES; i++) {
				// Every slot is created up front, so adding an effect never allocates a new
				// particle.
				particles[i] = new Particle();
			}
		}
		
		/// <summary>
		/// The main update function.
		/// </summary>
		/// <param name="elapsedTime">
		/// A <see cref="System.Int32"/>
		/// </param>
		public static void Update(int elapsedTime)
		{
			// Inactive particles return at once from their own Update.
			for (int i = 0; i < MAXPARTICLES; i++) {
				particles[i].Update(elapsedTime);
			}
		}
		
		/// <summary>
		/// Adds a generic particle.
		/// </summary>
		/// <param name="img">
		/// The filename of the image.
		/// </param>
		/// <param name="lifetime">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="startcolor">
		/// Starting color.
		/// </param>
		/// <param name="endcolor">
		/// Ending color.
		/// </param>
		/// <param name="startsize">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <param name="endsize">
		/// A <see cref="System.Int32"/>
		/// </param>
		/// <param name="rot">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="rotatespeed">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="startX">
		/// Start position.
		/// </param>
		/// <param name="startY">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="endX">
		/// End position.
		/// </param>
		/// <param name="endY">
		/// A <see cref="System.Single"/>
		/// </param>
		public static void AddGenericParticle(string img, float lifetime,
		                                      SFML.Graphics.Color startcolor, SFML.Graphics.Color endcolor, int startsize, int endsize,
		                                      float rot, float rotatespeed,
		                                      float startX, float startY, float startZ,
		                                      float endX, float endY, float endZ)
		{
			// In netbook mode the request is dropped before any slot is searched for.
			if (Globals.optionsData.isNetbookMode) return;
			
			//find an available particle
			int pIndx = GetAvailableParticle();
			// When every slot is busy, the new particle is discarded and a warning is logged.
			// Existing particles are never replaced.
			if (pIndx < 0) {
				Helpers.WriteLog("Warning: maximum particle count exceeded.");
				return;
			}
			particles[pIndx].Activate(img, lifetime, startcolor, endcolor, startsize, endsize,
			                          rot, rotatespeed, startX, startY, startZ, endX, endY, endZ);
		}
		
		/// <summary>
		/// Gets the index of an available particle.
		/// </summary>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		public static int GetAvailableParticle()
		{
			// Scans linearly from index 0, so the lowest free slot is reused first.
			for (int i = 0; i < MAXPARTICLES; i++) {
				if (!particles[i].isactive) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Reset all the particles.
		/// </summary>
		public static void Reset()
		{
			for (int i = 0; i < MAXPARTICLES; i++) {
				// Reset only deactivates each slot, and the pool stays allocated for reuse.
				particles[i].Reset();
			}
		}
		
		/// <summary>
		/// Main draw function.
		/// </summary>
		public static void Draw()
		{
			if (Globals.optionsData.isNetbookMode) return;
			
			for (int i = 0; i < MAXPARTICLES; i++) {
				particles[i].Draw();
			}
		}
	}
}
