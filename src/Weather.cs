/*
 * Shows one of four particle objects found in the scene by name, chosen by the static mode value,
 * and keeps it placed relative to the main camera. Awake finds the objects, moves them to the
 * camera and activates only the one that matches mode; Update then repositions that object every
 * frame. Mode must be set before Awake runs.
 */
using UnityEngine;

public class Weather : MonoBehaviour
{
	private GameObject PS_Schnee_A;

	private GameObject PS_Schnee_B;

	private GameObject PS_Regen_A;

	private GameObject PS_Regen_B;

	public Texture2D regentex;

	private GameObject[] GO_regen;

	private Mesh[] ME_regen;

	private int regen_max = 16;

	private int[] regen_state;

	private int[] regen_count;

	private Vector3[] regen_pos;

	private Vector3[] VX_regen;

	private Vector2[] UV_regen;

	private int[] TRIS_regen;

	private float uvregen_x;

	private float uvregen_y;

	private float uvregen_dx;

	private int uvregen_co;

	/// <summary>
	/// GameObject.Find returns only active objects, so all four must be active in the scene at this
	/// point. A missing one gives null and throws on the following line. Any mode outside 1 to 4
	/// leaves all four inactive.
	/// </summary>
	private void Awake()
	{
		this.PS_Schnee_A = GameObject.Find("PS_Snow-Type_A");
		this.PS_Schnee_B = GameObject.Find("PS_Snow-Type_B");
		this.PS_Schnee_A.transform.position = Camera.main.transform.position;
		this.PS_Schnee_B.transform.position = Camera.main.transform.position;
		if (Weather.mode == 1)
		{
			this.PS_Schnee_A.SetActive(true);
		}
		else
		{
			this.PS_Schnee_A.SetActive(false);
		}
		if (Weather.mode == 3)
		{
			this.PS_Schnee_B.SetActive(true);
		}
		else
		{
			this.PS_Schnee_B.SetActive(false);
		}
		this.PS_Regen_A = GameObject.Find("PS_Rain-Type_A");
		this.PS_Regen_B = GameObject.Find("PS_Rain-Type_B");
		this.PS_Regen_A.transform.position = Camera.main.transform.position;
		this.PS_Regen_B.transform.position = Camera.main.transform.position;
		if (Weather.mode == 2)
		{
			this.PS_Regen_A.SetActive(true);
		}
		else
		{
			this.PS_Regen_A.SetActive(false);
		}
		if (Weather.mode == 4)
		{
			this.PS_Regen_B.SetActive(true);
			return;
		}
		this.PS_Regen_B.SetActive(false);
	}

	private void Update()
	{
		if (Weather.mode == 1)
		{
			// Only the x and z parts of the camera's forward vector are used, so tilting the
			// camera shortens the offset. A level camera at (0,5,0) facing +z gives (0,30,70).
			Vector3 position;
			position.x = Camera.main.transform.position.x + Camera.main.transform.TransformDirection(Vector3.forward).x * 70f;
			position.y = Camera.main.transform.position.y + 25f;
			position.z = Camera.main.transform.position.z + Camera.main.transform.TransformDirection(Vector3.forward).z * 70f;
			this.PS_Schnee_A.transform.position = position;
		}
		if (Weather.mode == 3)
		{
			Vector3 position2;
			position2.x = Camera.main.transform.position.x + Camera.main.transform.TransformDirection(Vector3.forward).x * 7f;
			position2.y = Camera.main.transform.position.y + 3f;
			position2.z = Camera.main.transform.position.z + Camera.main.transform.TransformDirection(Vector3.forward).z * 7f;
			this.PS_Schnee_B.transform.position = position2;
		}
		// Both rain modes share one position; only the matching object is moved.
		if (Weather.mode == 2 || Weather.mode == 4)
		{
			Vector3 position3;
			position3.x = Camera.main.transform.position.x + Camera.main.transform.TransformDirection(Vector3.forward).x * 15f;
			// With precalc_jump at 0 this is 20 units above the camera; at 0.5 it is 30.
			position3.y = Camera.main.transform.position.y + (PlayerMovement.precalc_jump * 2f + 2f) * 10f;
			position3.z = Camera.main.transform.position.z + Camera.main.transform.TransformDirection(Vector3.forward).z * 15f;
			if (Weather.mode == 2)
			{
				this.PS_Regen_A.transform.position = position3;
			}
			if (Weather.mode == 4)
			{
				this.PS_Regen_B.transform.position = position3;
			}
		}
	}

	/// <summary>
	/// Static, so every instance reads the same value; the default 0 shows no weather.
	/// </summary>
	public static int mode;
}
