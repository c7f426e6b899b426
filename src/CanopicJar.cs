/*
 * Gives a random outcome when the required Interaction fires: a heal, damage, a score bonus or a
 * score penalty, each followed by the matching positive or negative UnityEvent. RandomEffect is
 * subscribed to OnInteract while the component is enabled and removed when it is disabled.
 */
using UnityEngine;
using UnityEngine.Events;




namespace Skeletomb{

[
RequireComponent(typeof(Interaction)),
]
public class CanopicJar : MonoBehaviour
{
    public SocialElement DeathByCanopicAchievement;
    [Range(1, 100)]
    public int HealAmount = 3;
    [Range(1, 100)]
    public int DamageAmount = 1;
    [Range(10, 1000)]
    public int ScorePositive = 300;
    [Range(10, 1000)]
    public int ScoreNegative = 100;
    public UnityEvent OnPositiveEffect;
    public UnityEvent OnNegativeEffect;

    private Interaction Interaction;

    private void OnEnable()
    {
        this.Interaction = this.GetComponent<Interaction>();
        if (this.Interaction != null)
        {
            this.Interaction.OnInteract.AddListener(this.RandomEffect);
        }
    }

    private void OnDisable()
    {
        if (this.Interaction != null)
        {
            // Removes the listener added in OnEnable, so a disabled jar no longer reacts to
            // interactions.
            this.Interaction.OnInteract.RemoveListener(this.RandomEffect);
        }
    }

    public void RandomEffect(Character character)
    {
        // don't give hearts in endless mode
        int min = Singleton<GameSettings>.Instance.GameMode == GameModes.Endless ? 2 : 0 ;
        // The integer overload of Random.Range excludes its upper bound, so outcomes run from min
        // to 3. Normal mode picks among all four cases. Endless mode (min 2) picks only the score
        // bonus or penalty, which also rules out the damage case.
        switch (UnityEngine.Random.Range(min, 4))
        {
            case 0:
                character.Health.Heal(this.HealAmount);
                if (this.OnPositiveEffect != null)
                {
                    this.OnPositiveEffect.Invoke();
                }
                break;
            case 1:
                character.Health.Damage(this.DamageAmount, false);
                // The check runs after the damage, so the achievement unlocks whenever the
                // character is not alive once this damage is applied.
                if (!character.Health.IsAlive)
                {
                    this.DeathByCanopicAchievement.UnlockAchievement();
                }
                if (this.OnNegativeEffect != null)
                {
                    this.OnNegativeEffect.Invoke();
                }
                break;
            case 2:
                // Cases 2 and 3 change the shared PlayerProgress score rather than anything on the
                // interacting character.
                Singleton<PlayerProgress>.Instance.Score += this.ScorePositive;
                if (this.OnPositiveEffect != null)
                {
                    this.OnPositiveEffect.Invoke();
                }
                break;
            case 3:
                Singleton<PlayerProgress>.Instance.Score -= this.ScoreNegative;
                if (this.OnNegativeEffect != null)
                {
                    this.OnNegativeEffect.Invoke();
                }
                break;
        }
    }
}
}
