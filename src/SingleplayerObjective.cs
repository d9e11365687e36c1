/*
 * Tracks an objective's health, which bots repair or damage through Shot. Each frame it turns that
 * health into a dead flag, a colour shift and a scale.
 */
using UnityEngine;

public class SingleplayerObjective : MonoBehaviour {

	public float health;
	float baseX;
	float baseY;
	float baseZ;
	private Vector3 scale = Vector3.zero;
    public bool isDead = false;
	float inverse = 0;
	Color color;
	float baseGreen;
	float baseRed;
	float baseBlue;

	public float maxHealth;
	MeshRenderer rendererObj;

	/// <summary>
	/// Adds or subtracts damage and clamps the result to the range 0 to maxHealth. Example: health
	/// 98, maxHealth 100 and a heal of 5 give 100.
	/// </summary>
	public void Shot(float damage, bool heal)
    {
        if (heal && (health + damage <= maxHealth))
        {
            health += damage;
        }
        else if (!heal && ((health - damage) >= 0))
        {
            health -= damage;
        }
        else if (heal && ((damage + health) > maxHealth)){
            health = maxHealth;
        }
        else if (!heal && ((health - damage) < 0))
        {
            health = 0;

        }
    }
	
	void Start () {
		rendererObj = GetComponent<MeshRenderer>();
		// Base colour and scale are captured once, so Update always scales from them.
		color = rendererObj.material.color;
		baseGreen = color.g;
		baseBlue = color.b;
		baseRed = color.r;

		baseX = transform.localScale.x;
		baseY = transform.localScale.y;
		baseZ = transform.localScale.z;
	}
	
	
	void Update () {
        if(health <= 0)
        {
            isDead = true;
        }
        else
        {
            isDead = false;
        }

		// Example with maxHealth 100: health 100 gives inverse 100, ratio 1, the base colour and
		// half the base scale. Health 0 gives inverse 200, green raised by 1, red and blue lowered
		// by 1, and the full base scale.
		inverse = maxHealth + 100 - health;
		color.g = (baseGreen + ((inverse / maxHealth) - 1));
		color.b = (baseBlue - ((inverse / maxHealth) - 1));
		color.r = (baseRed - ((inverse / maxHealth) - 1));


		rendererObj.material.color = color;
		scale = new Vector3 (baseX*(inverse/200), baseY * (inverse/200), baseZ * (inverse/200));
		transform.localScale = scale;
	}

}
