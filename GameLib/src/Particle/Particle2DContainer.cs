using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Particle {

	/// <summary>
	/// This class manages per game: spawning/killing/drawing of particles.
	/// </summary>
	public class Particle2DContainer {
		private List<Particle2D> mActiveParticles;
		/// <summary>
		/// The pool is static, so every container takes from and returns to the same inactive
		/// particles.
		/// </summary>
		private static List<Particle2D> sInactiveParticles = new List<Particle2D>();
		public static int sMaxParticleCount = 3500;

		public Particle2DContainer(GameBase myGame) {
			mActiveParticles = new List<Particle2D>();
		}

		/// <summary>
		/// Resets the container by making EVERY particle available at the next call of initParticles()
		/// </summary>
		public void reset() {
			sInactiveParticles.AddRange(mActiveParticles);
			mActiveParticles.Clear();
		}

		public void update(float elapsedSeconds) {
			foreach (Particle2D particle2D in mActiveParticles) {
				particle2D.update(elapsedSeconds);
			}
		}

		public void draw(SpriteBatch spriteBatch) {
			int i = 0;
			// Finished particles go back to the pool while drawing. The index only advances when a
			// particle stays, because RemoveAt shifts the rest down.
			while (i < mActiveParticles.Count) {
				Particle2D particle = mActiveParticles[i];
				if (particle.isActive()) {
					particle.draw(spriteBatch);
					i++;
				}
				else {
					mActiveParticles.RemoveAt(i);
					sInactiveParticles.Add(particle);
				}
			}
		}

		/// <summary>
		/// Activates one particle (either one that's been deactivated or a new one) and returns it.
		/// If no free particle is available, null is returned.
		/// </summary>
		public Particle2D activateParticle() {
			Particle2D result = null;
			// Pooled particles are reused without checking sMaxParticleCount; the cap only limits
			// creating new ones.
			if (sInactiveParticles.Count > 0) {
				result = sInactiveParticles[0];
				sInactiveParticles.RemoveAt(0);
				mActiveParticles.Add(result);
			}
			else if (mActiveParticles.Count < sMaxParticleCount) {
				result = new Particle2D();
				mActiveParticles.Add(result);
			}
			// Returns null once the pool is empty and this container holds sMaxParticleCount
			// particles, so callers must check.
			return result;
		}

		/// <summary>
		/// Determines whether this container has any active particles.
		/// </summary>
		public bool hasActiveParticles() {
			return mActiveParticles.Count > 0;
		}
	}
}
