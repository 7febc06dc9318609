/*
 * Moves one person and reports to Game. Its layer is its type: it starts at 0 and adopts layer 8,
 * 9 or 10 from the first such object it touches, and Game retypes it through SwitchType. While
 * ToGoal holds it glides to the goal; otherwise its rigidbody velocity eases toward a random axis
 * direction. Touching layer 13 calls PersonInGoal, and Reset restores the spawn state.
 */
using UnityEngine;

public class Person : MonoBehaviour {

	private Vector3 origin;
	private Vector3 direction;
	private Vector3 destination;
	private float changeDirectionTime;
	private float speed = 5;
	private Material normalMaterial;
	private Material alertMaterial;
	private int lastDirection;
	private bool moving;
	private bool isPlayer;
	private Game game;

	public void Init(bool isPlayer, Game inGame, Material normal, Material alert)
	{
		this.isPlayer = isPlayer;
		origin = transform.position;
		game = inGame;
		normalMaterial = normal;
		alertMaterial = alert;
	}

	void Update()
	{
		if(moving)
		{
			direction = destination - transform.position;
			direction.y = 0;
			// Capping the offset at unit length gives a steady 20 units per second until within
			// one unit of the goal, where it slows.
			if(direction.magnitude > 1)
				direction = direction.normalized;
			transform.position += direction * Time.deltaTime * speed * 4;
		}
		else
		{
			// With 0.02 s frames reduce is 0.96, so velocity moves 4% of the way toward 5 units
			// per second along direction each frame.
			float reduce = 1f - Time.deltaTime * 2;
			GetComponent<Rigidbody>().velocity = reduce * GetComponent<Rigidbody>().velocity + (1-reduce) * direction * speed;

			if(Time.time > changeDirectionTime)
				NewRandomDirection();
		}
	}

	void OnCollisionEnter( Collision collision )
	{
		int type = collision.gameObject.layer;
		if( gameObject.layer == 0 )
		{
			if( type == 8 || type == 9 || type == 10 )
				gameObject.layer = type;
		}
		else if(type == 13)
		{
			game.PersonInGoal();
			GetComponent<Collider>().enabled = false;
			// Its collider is disabled and it moves 100 units along each axis; Reset undoes both.
			transform.position += Vector3.one * 100;
		}
		else if(type != 12 && !moving)
		{
			moving = false;
			if(!isPlayer)
				NewRandomDirection();
		}
	}

	void OnCollisionStay( Collision collision )
	{
		int type = collision.gameObject.layer;
		if( gameObject.layer == 0 )
		{
			if( type == 8 || type == 9 || type == 10 )
				gameObject.layer = type;
		}
		else if(type != 12 && !moving)
		{
			moving = false;
			if(!isPlayer)
				NewRandomDirection();
		}
	}

	void NewRandomDirection ()
	{
		// Each quarter of the random range picks one axis direction, kept for 2 to 3 seconds.
		float rand = Random.value;
		if(rand < 0.25f)
		{
			direction = Vector3.right;
			lastDirection = 0;
		}
		else if(rand < 0.5f)
		{
			direction = Vector3.left;
			lastDirection = 1;
		}
		else if(rand < 0.75f)
		{
			direction = Vector3.forward;
			lastDirection = 2;
		}
		else
		{
			direction = Vector3.back;
			lastDirection = 3;
		}

		changeDirectionTime = Time.time + 2 + Random.value;
	}

	public void ToGoal( Vector3 inDestination )
	{
		destination = inDestination;
		moving = true;
	}

	public void NoGoal()
	{
		moving = false;
	}	

	public void Alert()
	{
		transform.localScale = Vector3.one * 1.5f;
		GetComponent<Renderer>().material = alertMaterial;
	}

	public void SwitchType( int type )
	{
		gameObject.layer = type;
	}

	public int GetPersonType()
	{
		return gameObject.layer;
	}

	public void Reset()
	{
		moving = false;
		GetComponent<Collider>().enabled = true;
		transform.localScale = Vector3.one;
		GetComponent<Renderer>().material = normalMaterial;
		transform.position = origin;
		gameObject.layer = 0;
	}
}
