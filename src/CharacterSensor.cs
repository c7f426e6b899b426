/*
 * Turns trigger contacts on a character's sensor collider into kills, typed damage and item
 * pickups, and separately grants chest rewards. HandleCollision tests the other collider's layer
 * against the LayerManager kill mask first, then the damage mask. For damage, optional
 * DamageProperties give the type and the stay behaviour, and this sensor's immunity flags zero out
 * matching damage. When pickups are allowed, any Item interaction on the collider is triggered
 * with the owning character.
 */
using UnityEngine;

namespace Skeletomb {

public class CharacterSensor : MonoBehaviour
{
    [Warning("Allocation Warning")]
    private Character character;
    public bool AllowPickups;

    public bool SharpImmunity;
    public bool BluntImmunity;
    public bool FireImmunity;
    public bool BaddieImmunity;

    void OnEnable()
    {
        if (!this.character)
        {
            // Finds the Character on this object or a parent and caches it on the first enable,
            // since HandleCollision uses it without a null check.
            this.character = this.GetComponentInParent<Character>();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        this.HandleCollision(collider, false);
    }

    void OnTriggerStay(Collider collider)
    {
        // This runs on every physics step while the colliders overlap. Passing staying=true makes
        // sources whose DamageOnStay is off hurt only on entry.
        this.HandleCollision(collider, true);
    }

    private void HandleCollision(Collider collider)
    {
        this.HandleCollision(collider, false);
    }

    private void HandleCollision(Collider collider, bool staying)
    {
        if (Extensions.ContainsLayer(Singleton<LayerManager>.Instance.KillMask, collider.gameObject.layer))
        {
            this.character.Health.Kill();
        }
        else if (Extensions.ContainsLayer(Singleton<LayerManager>.Instance.DamageMask, collider.gameObject.layer))
        {
            var damageProperties = collider.gameObject.GetComponent<DamageProperties>();

            // Without DamageProperties the hit deals 1 Default damage, and it applies on stay too,
            // because the DamageOnStay check needs the component.
            int damageAmount = 1;
            DamageTypes damageType = DamageTypes.Default;

            if (damageProperties != null)
            {
                if (staying && !damageProperties.DamageOnStay)
                {
                    return;
                }

                damageType = damageProperties.Type;
                switch (damageProperties.Type)
                {
                    case DamageTypes.Sharp:
                        if (this.SharpImmunity)
                        {
                            // Immunity sets the amount to 0 but still calls Damage below with the
                            // type and velocity, rather than skipping the call.
                            damageAmount = 0;
                        }
                        break;
                    case DamageTypes.Blunt:
                        if (this.BluntImmunity)
                        {
                            damageAmount = 0;
                        }
                        break;
                    case DamageTypes.Fire:
                        if (this.FireImmunity)
                        {
                            damageAmount = 0;
                        }
                        break;
                    case DamageTypes.Baddie:
                        if (this.BaddieImmunity)
                        {
                            damageAmount = 0;
                        }
                        break;
                }
            }

            Vector3 impactVelocity;
            // While Health reports IsDamaging, zero velocity is passed. Otherwise the velocity of
            // the nearest Rigidbody on the collider or its parents is used, or zero if there is
            // none.
            if (this.character.Health.IsDamaging)
            {
                impactVelocity = Vector3.zero;
            }
            else
            {
                Rigidbody rigidbody = collider.GetComponentInParent<Rigidbody>();
                if (rigidbody != null)
                {
                    impactVelocity = rigidbody.velocity;
                }
                else
                {
                    impactVelocity = Vector3.zero;
                }
            }
            this.character.Health.Damage(damageAmount, true, impactVelocity, damageType);
        }

        // This sits outside the kill/damage else-if chain, so a single contact can both hurt and
        // pick up.
        if (this.AllowPickups)
        {
            Interaction interaction = collider.GetComponent<Interaction>();
            if (interaction)
            {
                switch (interaction.Type)
                {
                    case Interaction.Types.Item:
                        interaction.Interact(this.character);
                        break;
                }
            }
        }
    }
}

public class Chest : MonoBehaviour, INotBatchable
{
    /// <summary>
    /// Unlocks exactly one reward: treasure loot in endless mode, otherwise a heart container while
    /// the player's max health is 3 or less, otherwise a random item.
    /// </summary>
    public void Consume()
    {

        if (
            Singleton<GameSettings>.Instance.GameMode == GameModes.Endless
        ) {
            Singleton<PlayerProgress>.Instance.Unlock(Singleton<PlayerProgress>.Instance.TreasureLoot);
        } else if (
            Singleton<Player>.Instance.Character.Health.MaxHealth <= 3
        ) {
            Singleton<PlayerProgress>.Instance.Unlock(Singleton<PlayerProgress>.Instance.HeartContainer);
        } else {
            Singleton<PlayerProgress>.Instance.UnlockRandomItem();
        }
    }
}

}
