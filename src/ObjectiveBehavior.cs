/*
 * Keeps a networked health value, tints and resizes the mesh each frame from it, and serializes it
 * by hand. Shot writes through Networkhealth, whose SetSyncVar call marks dirty bit 1 so
 * OnSerialize sends health and OnDeserialize reads it in the same layout.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ObjectiveBehavior : NetworkBehaviour
{
    [SyncVar]
    public float health;
    private float baseX;
    private float baseY;
    private float baseZ;
    private Vector3 scale = Vector3.zero;
    public bool isDead;
    private float inverse;

    private Color color;
    private float baseGreen;
    private float baseRed;
    private float baseBlue;
    public float maxHealth;
    private MeshRenderer rendererObj;

    //called to modify health
    //can damage the enemy when heal = false and heal us when heal = true
    public void Shot(float damage, bool heal){

        // Clamps to 0 to maxHealth: with maxHealth 100 and health 90, healing 20 gives 100; with
        // health 20, damage 30 gives 0.
        if (heal && health + damage <= maxHealth)
            Networkhealth = health + damage;
        else if (!heal && health - damage >= 0)
            Networkhealth = health - damage;
        else if (heal && damage + health > maxHealth)
            //goes over the max so l just sets it to the max
            Networkhealth = maxHealth;
        else if(!heal && health - damage < 0)
            //attempt to subtract from below 0, therfore set to 0
            Networkhealth = 0;
    }

    void Start(){

        rendererObj = GetComponent<MeshRenderer>();
        color = rendererObj.material.color;
        baseGreen = color.g;
        baseBlue = color.b;
        baseRed = color.r;
        baseX = transform.localScale.x;
        baseY = transform.localScale.y;
        baseZ = transform.localScale.z;
    }

    void Update()
    {
        if (this.health <= 0) // reached 0 health
        {
            this.isDead = true;            // no longer alive
        }
        else
        {
            this.isDead = false;
        }

        // With maxHealth 100, full health gives inverse 100, so color stays at base and scale is
        // half of base; at 0 health inverse is 200, green rises by 1, blue and red fall by 1, and
        // scale reaches full base size.
        inverse = maxHealth + 100 - health;
        //Dim the cells based on health
        color.g = (baseGreen + inverse / maxHealth) - 1;
        color.b = (baseBlue - inverse / maxHealth) + 1;
        color.r = (baseRed - inverse / maxHealth) + 1;
        rendererObj.material.color = color;

        scale = new Vector3(baseX*(inverse/200), baseY*(inverse/200), baseZ*(inverse/200));

        transform.localScale = scale;
    }

    public float Networkhealth {
            get {
                return health;
            }
            set {
                SetSyncVar(value, ref health, 1u);
            }
        }

    public override bool OnSerialize (NetworkWriter writer, bool forceAll)
    {
        // A full sync writes health with no mask; otherwise the mask comes first and health
        // follows only when bit 1 is set.
        if (forceAll) {
            writer.Write (health);
            return true;
        }
        bool changed = false;
        if ((syncVarDirtyBits & 1u) != 0u) {
            if (!changed) {
                writer.WritePackedUInt32 (syncVarDirtyBits);
                changed = true;
            }
            writer.Write (health);
        }
        if (!changed) {
            writer.WritePackedUInt32 (syncVarDirtyBits);
        }
        return changed;
    }

    public override void OnDeserialize (NetworkReader reader, bool initialState)
    {
        // Reads in the same order OnSerialize writes, so the two must change together.
        if (initialState) {
            health = reader.ReadSingle ();
            return;
        }
        uint dirtyBits = reader.ReadPackedUInt32 ();
        if ((dirtyBits & 1u) != 0u) {
            health = reader.ReadSingle ();
        }
    }
}
