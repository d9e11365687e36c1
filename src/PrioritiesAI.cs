using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PrioritiesAI : NetworkBehaviour {

	NavMeshAgent agent;
	//public variable to change priorities
	public int priority;

	float knockbackForce = 250;
	public float health;

	public string username;
	[SerializeField]
	GameObject antibody;
	GameObject healing;
	RaycastHit hit;

	float objectiveTime;

	//array of immunities AND pathogens
	public GameObject [] enemies;
	//array of objectives
	public GameObject [] objectives;
	GameObject nearestEnm;
	public 	GameObject closestObj;
	public GameObject lastObj;
	public GameObject target;
	public int allDead;
	GameManager gameManager;


	//check if an enemy is in the raycast
	public bool masterCanSee;
	public bool [] canSee;
	float closestDist;

	//timer for shooting
	float lookTime;
	public float [] seeTime;
	float delay;

	//timer for healing
	bool stillHeal;
	bool finishedHeal;

	//check that there is enemies
	bool seeDef;

	Ray toEnem;
	string enemyTag;

	//when a player is attacked by itself can look
	public bool looking;
	//timer for how long he is look
	public float lookingTime;

	//get the material of the object the script is on
	Material immunityMaterial;
	Material pathogenMaterial;
	public Color currentMaterial;

	int frameTrack;

	int tickVariant;

	/// <summary>
	/// Being hit forces combat mode for 3 seconds and turns partly toward the attacker, even if the
	/// attacker is outside the view cone.
	/// </summary>
	public void attacked(GameObject attacker){
		looking = true;
		lookingTime = 3f;
		LookAt(attacker.transform);
	}

	string getEnemyType(){
		if(this.tag == "Immunity") {
			return "Pathogen";
		}
		return "Immunity";
	}
	// Pattern recognition for enemy
	GameObject findEnemy(string type){
		// Assign a distance value to find first object
		closestDist = Mathf.Infinity;
		// enemies and canSee are rebuilt together in Update, so their indices line up; only
		// enemies seen this frame are candidates.
		for(int i = 0; i < enemies.Length; i++){
			//checks if the enemies is farther away and if it is already being seen
			if (canSee[i] == true && Vector3.Distance(transform.position, enemies[i].transform.position) < closestDist && enemies[i] != null) {
				closestDist = Vector3.Distance(transform.position, enemies[i].transform.position);
				nearestEnm = enemies[i];
			}
		}
		// When nothing is visible, the enemy chosen on an earlier call is returned again, which
		// can be a destroyed object.
		return nearestEnm;
	}

	void LookAt(Transform target){
		// Basically what it sounds like:
		Quaternion lookrotat = Quaternion.LookRotation(target.transform.position - transform.position);
		// Rotates only a fraction of the way per call (5 times deltaTime), so facing is reached
		// over several frames.
		transform.rotation = Quaternion.Slerp(transform.rotation, lookrotat, Time.deltaTime * 5);
	}

	void OnEnable(){
		agent = gameObject.GetComponent<NavMeshAgent>();
		// Healing heads for the first object tagged "Spawnpoint"; a scene needs one along with a
		// "GameManager" object.
		healing = GameObject.FindGameObjectWithTag("Spawnpoint");
		objectives = GameObject.FindGameObjectsWithTag("Objective");
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		Debug.Log(objectives.Length);
		health = 100;
		closestDist = Mathf.Infinity;
		currentMaterial = GetMaterial();
	}



	void Update () {

		//reset values
		objectiveTime += Time.deltaTime;
		target = null;
		objectives = GameObject.FindGameObjectsWithTag("Objective");

		//count up shooting
		lookTime = lookTime + Time.deltaTime;
		delay = delay + Time.deltaTime;
		lookingTime -= Time.deltaTime;

		//cansee is false for now
		for (int i = 0; i < canSee.Length; i++) {
			canSee[i] = false;
		}
		//check what to look for
		enemyTag = getEnemyType();


		//if not looking anymore
		if (lookingTime < 0) {
			looking = false;
		}

		// constantly have to check for a new target, while also checking direction / angle
		enemies = GameObject.FindGameObjectsWithTag (enemyTag);
		// canSee is resized to the enemies array every frame, and seeTime whenever the enemy
		// count changes, so the two stay in step.
		canSee = new bool [enemies.Length];
		//create the amount of seetime based on how many canSee is
		if (seeDef == false || seeTime.Length != enemies.Length) {
			seeTime = new float [enemies.Length];
			seeDef = true;
		}
		//updates seetime
		for (int j = 0; j < seeTime.Length; j++) {
			seeTime[j] = seeTime[j]+Time.deltaTime;
		}

		//checks which enemies are seen
		for(int i = 0; i < enemies.Length; i++) {
			//if looking more than 70 degrees at center of raycast it will raycast
			if (Vector3.Angle(transform.forward, enemies [i].transform.position - transform.position) < 35f && Vector3.Angle(transform.forward, transform.position - enemies[i].transform.position) > -35f) {
				toEnem.direction = enemies[i].transform.position - transform.position;
				toEnem.origin = transform.position;
				Debug.DrawRay(transform.position, enemies [i].transform.position - transform.position);
				if (Physics.Raycast(transform.position, enemies[i].transform.position - transform.position, out hit)) {
					Debug.Log (gameObject.name + " hit " + hit.collider.name);
					//set cansees to false if the objects are not found
					if (hit.collider.gameObject != null && hit.collider.tag != "Obstacle") {
						// A ray hitting anything other than an enemy of the opposite tag, such as
						// an obstacle, counts as not seen.
						if (hit.collider.tag == enemyTag) {
							//resets see time and declares that the enemies are being seen
							seeTime[i] = 0;
							canSee[i] = true;
							masterCanSee = true;
							print ("hoorayforziodberg");
						} else {
							canSee[i] = false;
						}
					} else {
						canSee[i] = false;
					}
				}
			} else {
				canSee[i] = false;
			}
		}

		//look for which objective to heal first for immunities
		if (enemyTag =="Immunity") {

			// Immunity units pick the first objective that is not dead, then move to the nearest
			// living one; allDead counts dead ones and is cleared after each frame.
			for(int i = 0; i < objectives.Length; i++){
				if (objectives[i].gameObject.GetComponent<ObjectiveBehavior>().isDead == false) {
					Debug.Log("wassup glip glops");
					lastObj = objectives[i];
					closestObj = lastObj;
					break;
				}
				allDead++;
			}
			// has a default objective if everything is dead
			if (allDead < objectives.Length) {
				for(int i = 0; i < objectives.Length; i++){
					if (Vector3.Distance(transform.position, objectives[i].transform.position) < Vector3.Distance(transform.position, lastObj.transform.position) && objectives[i].GetComponent<ObjectiveBehavior>().isDead == false) {
						closestObj = objectives[i];
						lastObj = objectives[i];
					}
				}
			}
			allDead = 0;
		}

		//look for which objective to destroy first for Pathogens
		if (enemyTag =="Pathogen") {
			// Pathogen units pick the nearest objective that is already below max health.
			for(int i = 0; i < objectives.Length; i++){
				if (objectives[i].gameObject.GetComponent<ObjectiveBehavior>().health < objectives[i].gameObject.GetComponent<ObjectiveBehavior>().maxHealth) {
					Debug.Log("wassup glip glops");
					lastObj = objectives [i];
					closestObj = lastObj;
					break;
				}
			}
			for(int i = 0; i < objectives.Length; i++){
				if (lastObj != null && Vector3.Distance(transform.position, objectives[i].transform.position) < Vector3.Distance(transform.position, lastObj.transform.position) && objectives[i].GetComponent<ObjectiveBehavior>().health < objectives[i].GetComponent<ObjectiveBehavior>().maxHealth) {
					closestObj = objectives[i];
					lastObj = objectives[i];
				}
			}
		}
		//if he can see
		if (masterCanSee || looking) {
			priority = 2;
		}
		else {
			priority = 3;
		}
		// Once healing starts it overrides combat and objectives until the unit is back at full
		// health at the spawn.
		if (stillHeal == true) {
			priority = 1;
		}
		switch (priority) {
		case 1:
			// Goes to spawn location
			agent.Resume();
			stillHeal = true;
			agent.Stop();
			agent.destination = healing.transform.position;
			// The unit keeps moving unless it is between 1 and 5 units from the spawn; there it
			// refills to 100 on one frame and leaves healing on the next.
			if (agent.remainingDistance > 5f || agent.remainingDistance < 1f || agent.remainingDistance == Mathf.Infinity) {
				agent.Resume();
			}
			else{
				agent.Stop();
				if (health == 100) {
					stillHeal = false;
				}
				else {
					health = 100;
				}
			}
			break;

		case 2:
			// Want to check if player can be attacked - within direct raycast?
			target = findEnemy(enemyTag);
			if (target == null) {
				print ("dingdonghesdead");
			}
			else {
				// look at target
				LookAt (target.transform);

				// do nothing
				agent.Stop ();

				//move to target
				agent.destination = target.transform.position;
				// The unit closes in only while more than 10 units away, then stands and fires.
				if (agent.remainingDistance > 10f) {
					agent.Resume ();
					agent.destination = target.transform.position;
				} else {
					agent.Stop ();
				}

				// shoot
				Physics.Raycast (transform.position, target.transform.position - transform.position, out hit);
				if (hit.collider != null) {
					if (hit.collider.gameObject.tag != "Obstacle" || hit.collider.gameObject.tag != "Objective") {
						if (hit.collider == target.GetComponent<SphereCollider> () || hit.collider == target.GetComponent<CapsuleCollider>() || hit.collider == target.GetComponent<BoxCollider>()) {
							lookTime = 0f;
							// Shots are limited to one every 0.5 s; delay is reset only when a
							// shot was taken.
							if (delay > 0.5) {

								//collider 1
								if (target.GetComponent<PlayerMotor>() != null) {

									StartCoroutine (DealDamage (target, 5));

									print ("ive shot him");

									GameObject tempAnti = (GameObject)Instantiate(
										antibody,
										transform.position + transform.forward,
										transform.rotation
									);
									Destroy(tempAnti, 2);
								}

								//collider2
								if (target.GetComponent<PrioritiesAI>()!=null) {
									print ("ive shot him");
									target.GetComponent<PrioritiesAI>().health -= 5;
									target.GetComponent<PrioritiesAI>().attacked(gameObject);

									GameObject tempAnti = (GameObject)Instantiate(
										antibody,
										transform.position + transform.forward,
										transform.rotation
									);
									Destroy(tempAnti, 2);
								}
								delay = 0;
							}
						}
					}
				}

			}
			break;
		case 3:
			// Move towards objective; with none to work yet, the unit waits
			agent.Stop();
			if (closestObj == null) {
				break;
			}
			agent.destination = closestObj.transform.position;
			// Outside 15 units, or before a path distance is known, the unit walks on; within
			// range it stops and acts on the objective every 0.25 s.
			if (agent.remainingDistance > 15f  || agent.remainingDistance <= 0) {
				if (looking == true) {
					priority = 2;
					break;
				}
				agent.destination = closestObj.transform.position;
				agent.Resume();
			}
			else {
				agent.Stop();
				if (looking == true) {
					priority = 2;
					break;

				}
				if (Vector3.Distance(transform.position,closestObj.transform.position) <= 15f && objectiveTime >.25f) {
					// Here the enemy tag "Pathogen" means this unit is Immunity, so Shot is called
					// with true; Pathogen units call it with false.
					if (enemyTag == "Pathogen") {
						print ("im trying to heal it");
						closestObj.gameObject.GetComponent<ObjectiveBehavior>().Shot(5,true);
						GameObject tempAnti = (GameObject)Instantiate(
							antibody,
							transform.position + transform.forward,
							transform.rotation
						);
						Destroy(tempAnti, 2);
						objectiveTime = 0f;
					}
					else {
						print ("im trying to damage it");
						closestObj.gameObject.GetComponent<ObjectiveBehavior>().Shot(5,false);
						GameObject tempAnti = (GameObject)Instantiate(
							antibody,
							transform.position + transform.forward,
							transform.rotation
						);
						Destroy(tempAnti, 2);
						objectiveTime = 0f;
					}
				}
			}
			break;
		}
		// Cleared every frame, so combat priority depends only on this frame's sightings or the
		// looking timer.
		masterCanSee = false;
	}
	[Command]
	public void Cmd_SpawnAntibody(){
		Rpc_SpawnAntibody ();
	}
	[ClientRpc]
	public void Rpc_SpawnAntibody(){
		GameObject tempAnti = (GameObject)Instantiate(
			antibody,
			transform.position + transform.forward,
			transform.rotation
		);
		Destroy(tempAnti, 2);
	}
	//Damage function
	IEnumerator DealDamage(GameObject target, float amount){

		// The target must have PlayerMotor; it flashes red for 0.25 s before its default color
		// comes back.
		target.GetComponent<PlayerMotor>().health = target.GetComponent<PlayerMotor>().health - amount;

		target.GetComponent<Renderer>().material.color = Color.red;
		yield return new WaitForSeconds(.25f);
		target.GetComponent<PlayerMotor>().SetMaterial(target.GetComponent<PlayerMotor>().defaultMaterial.color);

		if (target.GetComponent<PlayerMotor>().health < 1)
		{
			// Clients ask the server to respawn through the Command; the server sends the Rpc to
			// the clients.
			if (!isServer)
			{
				target.GetComponent<PlayerMotor>().Cmd_Respawn(target, 5f);
			}
			else
			{
				target.GetComponent<PlayerMotor>().Rpc_Respawn(target, 5f);
			}
			Debug.Log("You is ded.");
		}
		else{
			Vector3 direction = (target.transform.position - transform.position).normalized;
			target.GetComponent<Rigidbody>().AddForce (direction * knockbackForce);
		}
	}

	/// <summary>
	/// Uses this object's renderer, or else the first direct child that has one; red is returned
	/// when none exists.
	/// </summary>
	public Color GetMaterial() {
		if (GetComponent<Renderer>()!=null) {
			return GetComponent<Renderer>().material.color;
		}
		else {
			foreach (Transform child in transform) {
				if (child.GetComponent<Renderer>()!=null) {
					return child.GetComponent<Renderer>().material.color;
				}
			}
		}
		return Color.red;
	}

	/// <summary>
	/// Unlike GetMaterial, this colors every direct child that has a renderer, not just the first.
	/// </summary>
	public void SetMaterial(Color color) {
		if (GetComponent<Renderer>() != null) {
			GetComponent<Renderer>().material.color = color;
		}
		else {
			foreach (Transform child in transform) {
				if (child.GetComponent<Renderer>()!=null) {
					child.GetComponent<Renderer>().material.color = color;
				}
			}
		}
	}
}
