using UnityEngine;

/// <summary>
/// One chamber of the floor. Its type is its physics layer, 8, 9 or 10, shown with material A, B
/// or C. A click switches the type, and Game.GameOver sets it back to the type it started with.
/// </summary>
public class Chamber : MonoBehaviour {

	public Material A;
	public Material B;
	public Material C;
	public Shader normalShader;
	public Shader hoverShader;

	private int startType;

	void Start()
	{
		startType = gameObject.layer;
		Reset();
	}

	/// <summary>
	/// A left click goes 8 to 9 to 10 to 8, a right click the other way. Returns the new type.
	/// </summary>
	public int SwitchType( bool mouseLeft )
	{
		int type = (gameObject.layer - 8 + (mouseLeft ? 1 : 2)) % 3 + 8;
		SetType( type );
		return type;
	}

	public int Hover( bool hover )
	{
		GetComponent<Renderer>().material.shader = hover ? hoverShader : normalShader;
		return gameObject.layer;
	}

	public void Reset()
	{
		SetType( startType );
	}

	void SetType( int type )
	{
		gameObject.layer = type;
		GetComponent<Renderer>().material = type == 8 ? A : type == 9 ? B : C;
		GetComponent<Renderer>().material.shader = normalShader;
	}
}
