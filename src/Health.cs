/*
 * Tracks hit points and raises UnityEvents for damage, kill, heal, change, reset and full-health
 * transitions. Each hit that survives opens a damage window. Further damage is ignored until
 * Update has counted DamageDelay seconds. Damage can grow with progress depending on the game
 * mode. Kill, SetHealth and SetMax bypass or adjust parts of this flow.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System;
using Skeletomb.Common;

namespace Skeletomb
{
	public class Health : MonoBehaviour
	{
		public int StartingHealth = 1;
		public int MaxHealth = 1;
		[ NonSerialized ] public int CurrentHealth = 1;
		[ Range( 0, 10 ) ] public int TutorialDamage = 1;
		/// <summary>
		/// Length of the window after a hit during which further damage is ignored. Other
		/// components may change it while the game runs.
		/// </summary>
		[ Range( 0.0f, 5.0f ) ] public float DamageDelay = 0.0f;
		[ Range( 0, 10 ) ] public int WorldsPerDamageIncrease = 1;
		public bool DamageScaling = false;
		private float damageTimer = 0.0f;

		public UnityEvent OnDamage;
		public UnityEvent OnKill;
		public UnityEvent OnHeal;
		public UnityEvent OnChange;
		public UnityEvent OnReset;
		public UnityEvent OnGainedFullHealth;
		public UnityEvent OnLostFullHealth;

		public bool IsDamaging { get; private set; }
		public bool IsAlive { get { return CurrentHealth > 0; } }
		public bool IsFull { get { return CurrentHealth >= MaxHealth; } }

		void OnEnable()
		{
			ResetHealth();
		}

		private int ClampHealth( int health )
		{
			// Every stored value stays within 0 to MaxHealth.
			return Mathf.Clamp( health, 0, MaxHealth );
		}

		public void ResetHealth()
		{
			CurrentHealth = ClampHealth( StartingHealth );
			// Fires only if StartingHealth reaches MaxHealth.
			if( IsFull && OnGainedFullHealth != null )
				OnGainedFullHealth.Invoke();
			IsDamaging = false;
			damageTimer = 0.0f;
			if( OnReset != null )
				OnReset.Invoke();
			if( OnChange != null )
				OnChange.Invoke();
		}

		public DamageTypes LastDamageType { get; private set; }
		public Vector3 LastDamageVelocity { get; private set; }

		public void Damage ( int amount )
		{
			Damage( amount, true, Vector3.zero, DamageTypes.Default );
		}
		public void Damage ( int amount, bool allowScaling )
		{
			Damage( amount, allowScaling, Vector3.zero, DamageTypes.Default );
		}

		public void Damage ( int amount, bool allowScaling, Vector3 velocity, DamageTypes type = DamageTypes.Default )
		{
			// Reset first, so an ignored hit reports the Default type.
			LastDamageType = DamageTypes.Default;

			if ( amount <= 0 )
				return;

			// This blocks repeated hits inside the damage window. Kill clears the flag first so a
			// kill always lands.
			if ( IsDamaging == true )
				return;

			LastDamageType = type;
			LastDamageVelocity = velocity;

			// In Adventure, world 5 with WorldsPerDamageIncrease 2 adds (5 - 1) / 2 = 2. In
			// Endless or Labyrinth the bonus is StageID / StagesPerWorld, using integer division.
			if( DamageScaling == true && allowScaling == true )
			{
				switch( Singleton<GameSettings>.Instance.GameMode )
				{
					case GameModes.Adventure :
						if( WorldsPerDamageIncrease > 0 )
							amount += ( ( Singleton<WorldBuilder>.Instance.CurrentStage.World - 1 ) / WorldsPerDamageIncrease );
						break;
					case GameModes.Endless : 
					case GameModes.Labyrinth :
						amount += ( Singleton<WorldBuilder>.Instance.CurrentStage.StageID / Singleton<WorldBuilder>.Instance.StagesPerWorld );
						break;
					// Replaces the amount after the amount <= 0 check, so a TutorialDamage of 0
					// leaves health unchanged but still opens the window and fires OnDamage.
					case GameModes.Tutorial : amount = TutorialDamage; break;
				}
			}

			bool wasFull = IsFull;
			// Health 3 hit for 5 gives -2, which clamps to 0 and takes the kill branch. Killing
			// does not open a damage window.
			CurrentHealth = ClampHealth( ClampHealth( CurrentHealth ) - amount );
			if ( CurrentHealth > 0 )
			{
				IsDamaging = true;
				if( OnDamage != null )
					OnDamage.Invoke();
				damageTimer = 0.0f;
			}
			else
			{
				if( OnKill != null )
					OnKill.Invoke();
			}

			if( OnChange != null )
				OnChange.Invoke();

			// Also fires when a full creature dies in one hit.
			if( wasFull == true && OnLostFullHealth != null )
				OnLostFullHealth.Invoke();
		}

		void Update()
		{
			if( IsDamaging == true )
			{
				damageTimer += UnityEngine.Time.deltaTime;
				// A DamageDelay of 0 closes the window on the next frame.
				if( damageTimer >= DamageDelay )
				{
					IsDamaging = false;
					damageTimer = 0.0f;
				}
			}
		}

		public void Kill ()
		{
			Kill( Vector3.zero );
		}

		public void Kill( Vector3 velocity )
		{
			IsDamaging = false;
			// Scaling is off so the hit equals CurrentHealth exactly. At 0 health the amount check
			// returns early, so OnKill does not fire twice.
			Damage( CurrentHealth, false, velocity, DamageTypes.Kill );
		}

		public void Heal( int amount )
		{
			if( amount <= 0 )
				return;

			int prevHealth = CurrentHealth;
			CurrentHealth = ClampHealth( ClampHealth( CurrentHealth ) + amount );
			// Healing an already full creature changes nothing and raises no events.
			if( prevHealth == CurrentHealth )
				return;

			if( OnHeal != null )
				OnHeal.Invoke();
            
			if( OnChange != null )
				OnChange.Invoke();

			if( IsFull == true && OnGainedFullHealth != null )
				OnGainedFullHealth.Invoke();
		}

		/// <summary>
		/// Sets health directly and raises only OnChange, and only if the clamped value differs. No
		/// damage, kill or full-health events fire.
		/// </summary>
		public void SetHealth ( int amount )
		{
			int prevHealth = CurrentHealth;
			CurrentHealth = ClampHealth( amount );
			if( prevHealth != CurrentHealth && OnChange != null )
				OnChange.Invoke();
		}

		public void SetMax( int newMax )
		{
			if( newMax == MaxHealth )
				return;

			MaxHealth = newMax;
			// Lowering the maximum can cut current health, but no full-health events fire here.
			CurrentHealth = ClampHealth( CurrentHealth );

			if( OnChange != null )
				OnChange.Invoke();
		}
	}
}
