using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the enemies and the static objects from the mission objects in Awake (after RES). An
/// AI-controlled object is an enemy (a camera-facing sprite), every other one a static box of one
/// terrain cell. Update hides the explosion again, lets the enemies in range fire at the player and
/// ends the mission: all enemies destroyed, aborted (escape, joystick button 7, the left trigger
/// above the head) or the player's health at 0; when the end screen is over, the menu scene is
/// loaded.
/// </summary>
public class Enemies : MonoBehaviour {
	// Gegnerfeuer: Reichweite in m, Sekunden zwischen zwei Schuessen, Schaden je Treffer
	const float FIRE_RANGE = 60f;
	const float FIRE_INTERVAL = 1f;
	const float FIRE_DAMAGE = 5f;

	public static int Enemy_number;
	public static Vector3[] Enemy_pos;
	public static float[] Enemy_health;
	public static int[] Enemy_type;
	public static float[] Enemy_Dist;
	public static float[] Enemy_Angle;
	public static GameObject[] GO_enemy;
	public static int Enemy_Focus_id;
	public static Vector2[] Enemy_Bucket;
	public static int Enemy_Buckets_used;

	public static int MISS_OBJ_anzahl;
	public static Vector3[] MISS_OBJ_AABB_min;
	public static Vector3[] MISS_OBJ_AABB_max;
	public static byte[] OBJ_POS_MAP;
	public static byte[] OBJ_POS_MAK;

	private static float[] Enemy_next_shot;
	private static GameObject GO_explosion;
	private static float explosion_end;

	void Awake() {
		int i, b, xx, zz, cell_index, k = 0, o = 0;
		float x, z, dx, dz;
		MeshRenderer mr;

		Enemy_number = 0;
		for (i = 0; i < RES.MISS_OBJ_NUM; i++) {
			if (RES.MISS_OBJ_ai_controlled[i] != 0) Enemy_number++;
		}
		MISS_OBJ_anzahl = RES.MISS_OBJ_NUM - Enemy_number;
		Enemy_pos = new Vector3[Enemy_number];
		Enemy_health = new float[Enemy_number];
		Enemy_type = new int[Enemy_number];
		Enemy_Dist = new float[Enemy_number];
		Enemy_Angle = new float[Enemy_number];
		GO_enemy = new GameObject[Enemy_number];
		Enemy_next_shot = new float[Enemy_number];
		Enemy_Bucket = new Vector2[Enemy_number];
		Enemy_Buckets_used = 0;
		Enemy_Focus_id = -1;
		MISS_OBJ_AABB_min = new Vector3[MISS_OBJ_anzahl];
		MISS_OBJ_AABB_max = new Vector3[MISS_OBJ_anzahl];
		// Zellen 256..767 wie PlayerMovement: (xx-256) + (zz-256)*512, 255 = leer
		OBJ_POS_MAP = new byte[512 * 512];
		OBJ_POS_MAK = new byte[512 * 512];
		for (i = 0; i < 512 * 512; i++) {
			OBJ_POS_MAP[i] = 255;
			OBJ_POS_MAK[i] = 255;
		}

		// Sprite: ein Quad, Fuesse bei y = 0
		Mesh quad = new Mesh();
		quad.name = "Enemy_MESH";
		quad.vertices = new Vector3[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 3.6f, 0f), new Vector3(-1f, 3.6f, 0f) };
		quad.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
		quad.triangles = new int[] { 2, 1, 0, 3, 2, 0 };
		Texture2D tex = new Texture2D(8, 8, TextureFormat.RGBA32, false);

		for (i = 0; i < RES.MISS_OBJ_NUM; i++) {
			// Achsen wie beim Droppoint getauscht
			x = 6f * (256f + RES.MISS_OBJ_pos_y[i]);
			z = 6f * (256f + RES.MISS_OBJ_pos_x[i]);
			if (RES.MISS_OBJ_ai_controlled[i] != 0) {
				Enemy_pos[k] = new Vector3(x, PrepareTerrain.READ_HIGH(x, z), z);
				Enemy_health[k] = RES.MISS_OBJ_health[i];
				Enemy_type[k] = RES.MISS_OBJ_class_sub[i];
				// erster Schuss nach einer Pause: Enemy_Dist kommt erst mit dem ersten Frame
				Enemy_next_shot[k] = Time.time + FIRE_INTERVAL;
				GO_enemy[k] = new GameObject("GO_enemy_" + k);
				GO_enemy[k].AddComponent(typeof(MeshFilter));
				GO_enemy[k].GetComponent<MeshFilter>().mesh = quad;
				mr = GO_enemy[k].AddComponent(typeof(MeshRenderer)) as MeshRenderer;
				mr.material.shader = Shader.Find("Unlit/Texture");
				mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				mr.material.mainTexture = tex;
				GO_enemy[k].AddComponent<BillboardSprite>();
				GO_enemy[k].transform.position = Enemy_pos[k];
				// Gruppen fuer die Karte: erste Gruppe im (quadratischen) Abstand, sonst eine neue
				if (!TN_Menu.Hide_Enemy_Buckets) {
					for (b = 0; b < Enemy_Buckets_used; b++) {
						dx = Enemy_Bucket[b].x - x;
						dz = Enemy_Bucket[b].y - z;
						if (dx * dx + dz * dz < TN_Menu.Enemies_Bucket_Distance) break;
					}
					if (b == Enemy_Buckets_used) {
						Enemy_Bucket[b] = new Vector2(x, z);
						Enemy_Buckets_used++;
					}
				}
				k++;
			} else {
				// statisches Objekt: die Terrainzelle an seiner Position, 6 hoch ab Boden
				xx = (int)(x / 6f);
				zz = (int)(z / 6f);
				MISS_OBJ_AABB_min[o] = new Vector3(xx * 6f, PrepareTerrain.READ_HIGH(x, z), zz * 6f);
				MISS_OBJ_AABB_max[o] = MISS_OBJ_AABB_min[o] + new Vector3(6f, 6f, 6f);
				cell_index = (xx - 256) + (zz - 256) * 512;
				if (OBJ_POS_MAP[cell_index] == 255) OBJ_POS_MAP[cell_index] = (byte)o;
				else OBJ_POS_MAK[cell_index] = (byte)o;
				o++;
			}
		}

		GO_explosion = new GameObject("GO_explosion");
		GO_explosion.AddComponent(typeof(MeshFilter));
		GO_explosion.GetComponent<MeshFilter>().mesh = quad;
		mr = GO_explosion.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		mr.material.shader = Shader.Find("Unlit/Transparent");
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.material.mainTexture = tex;
		mr.material.color = Color.yellow;
		GO_explosion.AddComponent<BillboardSprite>();
		GO_explosion.SetActive(false);
		explosion_end = 0f;
	}

	/// <summary>
	/// Shows the explosion at the point for about a second (kind 4: a tree, 0: an enemy). One object
	/// is reused, so a new explosion moves the last one.
	/// </summary>
	public static void Start_Explosion(float x, float y, float z, int kind) {
		GO_explosion.transform.position = new Vector3(x, y, z);
		GO_explosion.SetActive(true);
		explosion_end = Time.time + 1f;
	}

	void Update() {
		int i, alive = 0;
		if (Time.time > explosion_end) GO_explosion.SetActive(false);
		// Missionsende: kein Gegner mehr am Leben (1), Abbruch (0) oder keine Gesundheit mehr (2)
		if (!HUDMapDisplay.endscreen) {
			for (i = 0; i < Enemy_number; i++) {
				if (Enemy_health[i] >= 1f) {
					alive++;
					// Enemy_Dist ist quadratisch
					if (!TN_Menu.Clueless_Enemies && Enemy_Dist[i] < FIRE_RANGE * FIRE_RANGE && Time.time > Enemy_next_shot[i]) {
						Enemy_next_shot[i] = Time.time + FIRE_INTERVAL;
						PlayerMovement.PlayerHealth -= FIRE_DAMAGE;
						HUDMapDisplay.Start_HUD_Grizzle();
					}
				}
			}
			if (alive == 0) {
				HUDMapDisplay.escape_mode = 1;
				HUDMapDisplay.endscreen = true;
			}
			if (Input.GetKeyDown("escape") || (PlayerMovement.xbox_contr && Input.GetKeyDown("joystick button 7"))
				|| (PlayerMovement.contr_left && PlayerMovement.VR_contr_left.triggerPressed
					&& PlayerMovement.controller_left.transform.position.y > Camera.main.transform.position.y)) {
				HUDMapDisplay.escape_mode = 0;
				HUDMapDisplay.endscreen = true;
			}
			if (PlayerMovement.PlayerHealth <= 0f) {
				HUDMapDisplay.escape_mode = 2;
				HUDMapDisplay.endscreen = true;
			}
		}
		if (HUDMapDisplay.endscreen_exit) SceneManager.LoadScene("Menu");
	}
}
