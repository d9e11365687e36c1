/*
 * Drives a single-player bot for either team. Each frame it re-finds the opposing team's tagged
 * objects and the objectives; on a staggered tick of 15 to 25 frames it raycasts toward enemies in
 * front of it, picks an objective, and runs one behaviour chosen by priority. Seeing an enemy, or
 * having been hit through attacked within the last three seconds, selects engaging; otherwise the
 * bot walks to an objective and repairs or damages it depending on its team. Engaging shoots the
 * nearest visible enemy at most once per half second. Player targets are hit through DealDamage;
 * other bots are hit directly and told through attacked, so they turn and fight back. The arrays
 * enemies, canSee and seeTime share indexes, and masterCanSee carries this tick's sighting into
 * the priority choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class SingleplayerAI : MonoBehaviour {

	/// <summary>
	/// Behaviour chosen on each scan tick: 1 heals at the spawnpoint, 2 engages an enemy, 3 works
	/// on an objective.
	/// </summary>
	public int priority = 0;
	/// <summary>
	/// Set to 100 in OnEnable; bots that shoot this one subtract 5 per hit directly.
	/// </summary>
	public float health;
	NavMeshAgent agent;
	[SerializeField]
	GameObject antibody;
    /// <summary>
    /// First object tagged Spawnpoint; the heal behaviour walks here.
    /// </summary>
    GameObject healing;
	public string username;
	RaycastHit hit;
	/// <summary>
	/// Seconds since this bot last shot an objective; the objective behaviour fires only once it
	/// passes 0.25.
	/// </summary>
	float objectiveTime;
	public GameObject[] enemies;
    public GameObject[] objectives;
	GameObject nearestEnm;
	public GameObject closestObj = null;
    public GameObject lastObj = null;
	public GameObject target;
	public int allDead = 0;
	private GameManager gameManager;
	private float knockbackForce = 250f;
    GameObject atckr;
	public bool masterCanSee;
	/// <summary>
	/// Parallel to enemies by index; true only for enemies a raycast reached on the current scan
	/// tick.
	/// </summary>
	public bool[] canSee;
	float closestDist;
	float lookTime;
	/// <summary>
	/// Per-enemy seconds since the last sighting, reset to zero when that enemy is seen.
	/// </summary>
	public float[] seeTime;
	/// <summary>
	/// Seconds since the last shot at an enemy; firing waits until it passes 0.5.
	/// </summary>
	float delay;
	bool stillHeal;
	bool finishedHeal;
	bool seeDef = false;
	Ray toEnem;
	string enemyTag;
	public bool looking = false;
	/// <summary>
	/// Counts down from 3 after attacked; looking stays true until it drops below zero.
	/// </summary>
	public float lookingTime;
	Material immunityMaterial;
	Material pathogenMaterial;
	public Color currentMaterial;
	int frameTrack = 0;
	/// <summary>
	/// Offset of -5 to 5 added to the 20-frame scan period, so bots spawned together scan on
	/// different frames.
	/// </summary>
	int tickVariant;
	

   /// <summary>
   /// Called by an attacking bot. For three seconds this bot counts as looking, which forces the
   /// engage priority, and it turns toward atckr on each scan tick.
   /// </summary>
   public void attacked(GameObject attacker) {
       looking = true;
       lookingTime = 3f;
       atckr = attacker;
       LookAt(attacker.transform);
   }
    /// <summary>
    /// Anything not tagged Immunity is treated as a Pathogen bot, whose enemies are tagged
    /// Immunity.
    /// </summary>
    string getEnemyType() {
		if (this.tag == "Immunity") {
			return "Pathogen";
		}
		return "Immunity";
	}
    
	/// <summary>
	/// Returns the nearest enemy whose canSee flag was set by this tick's raycasts, comparing
	/// straight-line distance. The type argument is not read; the search uses the enemies array
	/// built in Update.
	/// </summary>
	GameObject findEnemy(string type)
    {
        closestDist = Mathf.Infinity;
			for (int i = 0; i < enemies.Length; i++) {
				if (canSee[i] && Vector3.Distance(transform.position, enemies[i].transform.position) < closestDist && enemies[i] != null) {
					closestDist = Vector3.Distance (this.transform.position, enemies [i].transform.position);
					nearestEnm = enemies [i];
				}
			}
			return nearestEnm;
		}

		/// <summary>
		/// Turns only part way on each call, slerping by deltaTime times 5, so repeated calls
		/// across ticks ease the bot toward the target instead of snapping.
		/// </summary>
		void LookAt(Transform target)
		{
			Quaternion rotation = Quaternion.LookRotation(target.transform.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 5f);
		}
			
		
	void OnEnable () {
		
		// OnEnable runs on every enable, so health returns to 100 and tickVariant is re-rolled
		// each time the bot is reactivated.
		agent = this.gameObject.GetComponent<NavMeshAgent>();
        healing = GameObject.FindGameObjectWithTag("Spawnpoint");
		objectives = GameObject.FindGameObjectsWithTag("Objective");
        // Requires an object named GameManager in the scene.
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		Debug.Log(objectives.Length);
        health = 100f;
		closestDist = Mathf.Infinity;
		currentMaterial = GetMaterial ();
		// Example: Random.Range gives 3.4, which rounds to 3, so scans run on frames divisible by
		// 23.
		tickVariant = (Mathf.RoundToInt (Random.Range (-5f, 5f)));
		}
		void Update () {
			frameTrack++;
			// These timers grow every frame but are checked only on scan ticks, so each wait ends
			// on the first scan tick after it expires.
			objectiveTime = objectiveTime + Time.deltaTime;
			target = null;
			objectives = GameObject.FindGameObjectsWithTag("Objective"); 
			lookTime = lookTime + Time.deltaTime;
			delay = delay + Time.deltaTime;
			lookingTime = lookingTime - Time.deltaTime;
			for (int i = 0; i < canSee.Length; i++)
			{
				canSee[i] = false;
			}
			enemyTag = getEnemyType();
			if(lookingTime < 0)
			{
				looking = false;
			}
			enemies = GameObject.FindGameObjectsWithTag(enemyTag);
			// canSee is rebuilt at the enemy count each frame, and seeTime again whenever that
			// count changes, so their indexes match.
			canSee = new bool[enemies.Length];
			if (!seeDef || seeTime.Length != enemies.Length)
			{
				seeTime = new float[enemies.Length];
				seeDef = true;
			}
			for (int i = 0; i < seeTime.Length; i++)
			{
				seeTime [i] = seeTime [i] + Time.deltaTime;
			}
			// Vision, objective choice and behaviour run only on these staggered frames; in
			// between, the agent keeps the destination it was given last.
			if (frameTrack % (20+tickVariant) == 0) {
				for (int i = 0; i < enemies.Length; i++) {
					// Enemies within 35 degrees of the bot's forward direction get a visibility
					// raycast; all others are marked unseen.
					if (Vector3.Angle (this.transform.forward, enemies [i].transform.position - this.transform.position) < 35 
						&& Vector3.Angle (this.transform.forward, this.transform.position - enemies [i].transform.position) > -35) {
						toEnem.direction = enemies [i].transform.position - this.transform.position;
						toEnem.origin = this.transform.position;
						Debug.DrawRay (this.transform.position, enemies[i].transform.position - this.transform.position);
						// The ray has no length limit, so only the first thing hit decides: the
						// enemy tag marks it visible, and an Obstacle or any other object blocks
						// it.
						if (Physics.Raycast (this.transform.position, enemies [i].transform.position - this.transform.position, out hit)) {
							Debug.Log (this.gameObject.name + " hit " + hit.collider.name);
							if (hit.collider.gameObject != null && hit.collider.tag != "Obstacle") {
								if (hit.collider.tag == enemyTag) {

									seeTime [i] = 0;
									canSee [i] = true;
									masterCanSee = true;
									print ("hoorayforziodberg");
                                
								} else {
									canSee [i] = false;
								} 
							} else {
								canSee [i] = false;
							}
						}
					} else {
						canSee [i] = false;
					}
				}

				// This branch runs for Pathogen bots: they pick the first living objective, then
				// any nearer living one.
				if (enemyTag == "Immunity") {
                    for (int i = 0; i < objectives.Length; i++) {
                        if (objectives[i].gameObject.GetComponent<SingleplayerObjective>().isDead == false) {
                            Debug.Log("wassup glip glops");
                            lastObj = objectives[i];
                            closestObj = lastObj;
                            break;
                        }
                        else
                            allDead++;
                    }
                        if (allDead < objectives.Length) {
                            for (int i = 0; i < objectives.Length; i++) {
                                if (Vector3.Distance(transform.position, objectives[i].transform.position) < Vector3.Distance(transform.position, lastObj.transform.position) && objectives[i].GetComponent<SingleplayerObjective>().isDead == false) {
                                    closestObj = objectives[i];
                                    lastObj = objectives[i];
                                }
                            }
                        }
                        // Reset so the count starts from zero on the next tick.
                        allDead = 0;
                    

                } else {
                    // Immunity bots look for damaged objectives to repair; with none damaged,
                    // lastObj keeps its previous value and may be null, and then the bot waits.
                    for (int i = 0; i < objectives.Length; i++) {
                        if (objectives[i].gameObject.GetComponent<SingleplayerObjective>().health < objectives[i].gameObject.GetComponent<SingleplayerObjective>().maxHealth) {
                            Debug.Log("wassup glip glops");
                            lastObj = objectives[i];
                            closestObj = lastObj;
                            break;
                        }
                    }
                        for (int i = 0; i < objectives.Length; i++) {
                            // The lastObj null check skips this scan while no objective has ever
                            // been found damaged.
                            if (lastObj != null && Vector3.Distance(transform.position, objectives[i].transform.position) < Vector3.Distance(transform.position, lastObj.transform.position) && objectives[i].GetComponent<SingleplayerObjective>().health < objectives[i].GetComponent<SingleplayerObjective>().maxHealth) {
                                closestObj = objectives[i];
                                lastObj = objectives[i];
                            }
                        }
                }
                
                // Being attacked keeps engage active for the rest of the three seconds, even after
                // the attacker leaves sight.
                if (masterCanSee || looking) {
					priority = 2;
				} else {
					priority = 3;
				}
				// Healing overrides both other priorities while stillHeal is set.
				if (stillHeal) {
					priority = 1;
				} 
				
				switch (priority) {
					
					case 1: //heal 
						agent.Resume ();
						stillHeal = true;
						agent.Stop ();
						agent.destination = healing.transform.position;
						// The agent moves while farther than 5 or closer than 1 unit, or while it
						// has no path. Between 1 and 5 units it stops: health is set to 100 on one
						// tick and stillHeal is cleared on the next.
						if (agent.remainingDistance > 5 || agent.remainingDistance < 1 || agent.remainingDistance == Mathf.Infinity) {
							agent.Resume ();
						} else {
							agent.Stop ();
							if (health == 100) {
								stillHeal = false;
							} else {
								health = 100;
							}

						}

						break;
					case 2: //engage 
						if (looking) {
							LookAt(atckr.transform);
						}
						// findEnemy reads canSee from this same tick's raycasts.
						target = findEnemy (enemyTag);
						if (target == null) {
							print ("dingdonghesdead");
                        } else {
                            LookAt(target.transform);
                            agent.Stop();
                            agent.destination = target.transform.position;
                            // The bot closes to within 10 units of path distance, then holds
                            // position to shoot.
                            if (agent.remainingDistance > 10) {
                                agent.Resume();
                                agent.destination = target.transform.position;
                            } else {
                                agent.Stop();
                            }
                            // A second ray checks that the target is still the first thing hit;
                            // only a hit on its sphere, capsule or box collider counts.
                            Physics.Raycast(transform.position, target.transform.position - transform.position, out hit);
                            if (hit.collider != null) {
                                if (hit.collider.gameObject.tag != "Obstacle" || hit.collider.gameObject.tag != "Objective") {
                                    if (hit.collider == target.GetComponent<SphereCollider>() || hit.collider == target.GetComponent<CapsuleCollider>() || hit.collider == target.GetComponent<BoxCollider>()) {
                                        lookTime = 0;

                                        if (delay > 0.5f) {
                                            // Players are damaged through DealDamage, which also
                                            // flashes them red. Bots lose health here and are told
                                            // who attacked them.
                                            if (target.GetComponent<PlayerMove>() != null) {
                                                StartCoroutine(DealDamage(target, 5));
                                                print("ive shot him");
                                                // The antibody is only a visual shot, spawned one
                                                // unit ahead and removed after two seconds.
                                                GameObject tempAnti = (GameObject)Instantiate(antibody, transform.position + transform.forward, transform.rotation);
                                                Destroy(tempAnti, 2f);
                                            }
                                            if (target.GetComponent<SingleplayerAI>() != null) {
                                                print("ive shot him");
                                                target.GetComponent<SingleplayerAI>().health -= 5;
                                                target.GetComponent<SingleplayerAI>().attacked(this.gameObject);
                                                GameObject tempAnti = (GameObject)Instantiate(antibody, transform.position + transform.forward, transform.rotation);
                                                Destroy(tempAnti, 2f);
                                            }



                                            // Restarts the half-second cooldown after a shot.
                                            delay = 0f;
                                        }
                                    }
                                }
                            }
                        }
                        break;
					
					case 3: // get objectives

						// Stopped first, then resumed below only when farther than 15 units or
						// when no remaining distance is reported.
						agent.Stop();
                        if (closestObj == null) {
                            break;
                        }
                        agent.destination = closestObj.transform.position;
                        if (agent.remainingDistance > 15 || agent.remainingDistance <= 0) {
                            if (looking) {
								priority = 2;
								break;
							}
							agent.destination = closestObj.transform.position;
							agent.Resume ();
						} else {
							agent.Stop ();
							if (looking) {
								priority = 2;
								break;
							}
							// Shots land at best every 0.25 seconds, for 5 health each, within 15
							// straight-line units.
							if (Vector3.Distance(transform.position, closestObj.transform.position) <= 15 && objectiveTime > 0.25f) {
								// An enemyTag of Pathogen means this is an Immunity bot, which
								// heals the objective; Pathogen bots damage it.
								if (enemyTag == "Pathogen") {
									print ("im trying to heal it");
                                    closestObj.gameObject.GetComponent<SingleplayerObjective>().Shot(5f, true);
                                    GameObject tempAnti = (GameObject)Instantiate(antibody, transform.position + transform.forward, transform.rotation);
                                    Destroy(tempAnti, 2f);
                                    objectiveTime = 0f;
								} else {

                                    print ("im trying to damage it");
                                    closestObj.gameObject.GetComponent<SingleplayerObjective>().Shot(5f, false);
                                    GameObject tempAnti = (GameObject)Instantiate(antibody, transform.position + transform.forward, transform.rotation);
                                    Destroy(tempAnti, 2f);
                                    objectiveTime = 0f;

                                }
							}
						}
						break;

					default:
						break;

				}
				// Cleared so a sighting counts only for the tick on which it was made.
				masterCanSee = false;
				
			}
		}
		/// <summary>
		/// Removes health at once, turns the target's material red, then after 0.25 seconds puts
		/// back the copy saved before the flash.
		/// </summary>
		IEnumerator DealDamage(GameObject target, float amount)
		{
			target.GetComponent<PlayerMove> ().health -= amount;
			// The target's own material is kept as its team's, to be put back after the flash.
			if (target.tag == "Immunity") {
				immunityMaterial = new Material(target.GetComponent<Renderer> ().material);
			} else {
				pathogenMaterial = new Material(target.GetComponent<Renderer> ().material);
			}
			target.GetComponent<Renderer> ().material.color = Color.red;
			yield return new WaitForSeconds (0.25f);
			if (target.tag == "Immunity") {
                target.GetComponent<Renderer>().material = immunityMaterial;
			} else {
                target.GetComponent<Renderer>().material = pathogenMaterial;
			}

			if (target.GetComponent<PlayerMove>().health < 1f)
			{
				Debug.Log ("You is ded.");
			}
			else
			{
				Vector3 direction = (target.transform.position - transform.position).normalized;

			}
		}

		/// <summary>
		/// Checks this object's own Renderer first, then the first direct child that has one;
		/// returns red when neither exists.
		/// </summary>
		public Color GetMaterial () {
        if (GetComponent<Renderer> () != null) {
            return GetComponent<Renderer> ().material.color;
        }
        foreach (Transform child in transform) {
            if (child.GetComponent<Renderer> () != null) {
                return child.GetComponent<Renderer> ().material.color;
            }
        }
        return Color.red;

    }

    /// <summary>
    /// Unlike GetMaterial, which reads only the first child, this colours every direct child with a
    /// Renderer when the object itself has none.
    /// </summary>
    public void SetMaterial (Color color) {
        if (GetComponent<Renderer> () != null) {
            GetComponent<Renderer> ().material.color = color;
        } else {
            foreach (Transform child in transform) {
                if (child.GetComponent<Renderer> () != null) {
                    child.GetComponent<Renderer> ().material.color = color;
                }
            }
        }


    }
}
