/*
 * Marks a flying effect object as a trigger projectile that HitListener recognizes. Decorate adds
 * the kinematic Rigidbody and trigger collider only when no FlyBinder exists yet. SetOwner puts
 * the object on the owner camp's weapon layer. HitListener then reads Owner, skill and round, and
 * calls OnHit after dealing damage.
 */
using UnityEngine;
using LocalUtils;

public class FlyBinder : DecorateBehaviour
{
    private Soldier owner;

    public static FlyBinder Decorate(GameObject flyFx)
    {
        FlyBinder fb = flyFx.GetComponent<FlyBinder>();
        if (fb == null)
        {
            Rigidbody body = Utils.GetOrAddComponent<Rigidbody>(flyFx);
            body.isKinematic = true;

            flyFx.collider.enabled = true;
            flyFx.collider.isTrigger = true;
            fb = FlyBinder.Decorate<FlyBinder>( flyFx);
        }
        return fb;
    }

   /// <summary>
   /// The flag is cleared whenever the component is disabled, so a reactivated object reports
   /// IsEnabled false until it is set again.
   /// </summary>
   private bool enable = false;

   public void SetOwner(Soldier owner)
    {
        this.owner = owner;
        gameObject.layer = LayerManager.GetWeaponLayer(owner.camp);
    }

    private void OnDisable()
    {
        enable = false;
    }

    public Soldier Owner
    {
        get { return owner; }
    }

    public bool IsEnabled
    {
        set
        {
            enable = value;
            if (!value)
            {
                Utils.SetActive(gameObject, false);
            }
        }
        get
        {
            return enable;
        }
    }

    /// <summary>
    /// A projectile with no skill deactivates its object on its first hit, while one carrying a
    /// skill stays active.
    /// </summary>
    public void OnHit(Soldier enemy)
    {
        if (skill == null)
        {
            IsEnabled = false;
        }
    }
    public Soldier.Skill skill { get; set; }
    public int round { get; set; }
}
