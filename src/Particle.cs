/*
 * One pooled particle. Activate stores start and end values and marks it active. Each Update moves
 * lifeTransition from 0 toward 1 and sets colour, size and position by interpolating between those
 * ends, while rotation advances separately by speed times elapsed time. At lifeTransition 1 the
 * particle marks itself inactive, so the pool can hand it out again.
 */
using System;

namespace privalia
{
	/// <summary> A single particle that moves, fades and resizes over its lifetime. </summary>
	class Particle
	{
		string image;
		
		/// <summary> Lifetime of the particle. </summary>
		float lifeMax;
		
		/// <summary> Progress through the lifetime, from 0 to 1. </summary>
		float lifeTransition;
		
		SFML.Graphics.Color color;
		SFML.Graphics.Color startColor;
		SFML.Graphics.Color endColor;
		
		int startSize;
		int endSize;
		int size;
		
		float rotation;
		float rotateSpeed;
		
		float positionX;
		float positionY;
		float originPositionX;
		float originPositionY;
		float targetPositionX;
		float targetPositionY;
		
		bool isActive;
		
		/// <summary> Whether the particle is in use. </summary>
		public bool isactive {
			get {
				return isActive;
			}
		}
		
		public Particle()
		{
		}
		
		/// <summary> Starts the particle with the given settings. </summary>
		public void Activate(string img, float lifetime,
		                     SFML.Graphics.Color startcolor, SFML.Graphics.Color endcolor, int startsize, int endsize,
		                     float rot, float rotatespeed,
		                     float startX, float startY, float startZ,
		                     float endX, float endY, float endZ)
		{
			this.isActive = true;
			// Progress restarts at 0, so a reused slot does not inherit the timing of the previous
			// effect.
			this.lifeTransition = 0f;
			this.image = img;
			this.lifeMax = lifetime;
			this.startColor = startcolor;
			this.endColor = endcolor;
			// The current colour, size and position begin at their start values before any Update
			// runs.
			this.color = startcolor;
			this.startSize = startsize;
			this.endSize = endsize;
			this.size = startsize;
			this.rotation = rot;
			this.rotateSpeed = rotatespeed;
			this.positionX = startX;
			this.positionY = startY;
			this.originPositionX = startX;
			this.originPositionY = startY;
			this.targetPositionX = endX;
			this.targetPositionY = endY;
		}
		
		/// <summary> Deactivates the particle. </summary>
		public void Reset()
		{
			this.isActive = false;
		}
		
		/// <summary> Advances the particle and deactivates it at the end of its lifetime. </summary>
		public void Update(int elapsedTime)
		{
			if (!this.isActive) return;
			
			// Each frame's step comes from GetDelta with lifeMax and is then clamped.
			this.lifeTransition = Helpers.Clamp(this.lifeTransition + Helpers.GetDelta(elapsedTime, this.lifeMax));
			this.color = Helpers.Lerp(this.startColor, this.endColor, this.lifeTransition);
			// At lifeTransition 0.5 with sizes 10 and 30, the size is 20, and the result is
			// truncated to an int.
			this.size = (int)Helpers.Lerp(this.startSize, this.endSize, this.lifeTransition);
			// Rotation is neither clamped nor tied to the lifetime, and it keeps growing by
			// rotateSpeed per unit of elapsedTime.
			this.rotation += this.rotateSpeed * elapsedTime;
			this.positionX = Helpers.Lerp(this.originPositionX, this.targetPositionX, this.lifeTransition);
			this.positionY = Helpers.Lerp(this.originPositionY, this.targetPositionY, this.lifeTransition);
			
			if (this.lifeTransition >= 1f) {
				this.isActive = false;
			}
		}
		
		public void Draw()
		{
			if (!this.isActive) return;
		}
	}
}
