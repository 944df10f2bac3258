using UnityEngine;

public class PrepareSky : MonoBehaviour
{
	GameObject GO_skyA;
	Mesh ME_skyA;
	public static float sky_heigth;
	public static Vector2 sky_offset;
	Vector2 sky_add;
	public static Vector4 sky_tex_offset;
	float sky_tex_direction;

	public static GameObject SUNSPRITE;
	public Texture2D SUNSPRITE_TEX;
	public static Mesh SUNSPRITE_MESH;
	Vector3[] SUNSPRITE_VX;
	Vector2[] SUNSPRITE_UV;

	public static Vector3 SUNSPRITE_DIR;
	public static bool SUNSPRITE_aktiv;
	public static float SUNSPRITE_Y;
	public static float SUNSPRITE_DISTANCE;

	void Awake()
	{
		if (RES.Planet != 3 && RES.Planet != 4) // nicht auf Pluneta und NiFilheim
		{
			// sky_offset
			sky_offset.x = 0f; sky_offset.y = 0f;
			sky_tex_offset.x = 0.5f; sky_tex_offset.y = 0.5f; sky_tex_offset.z = 0.5f; sky_tex_offset.w = 0.5f;
			int max = 64; // bei 64 ist der Abstand etwa 672 zwischen den Vertexen in x und z Richtung

			// A 64 x 64 cell grid needs 65 x 65 = 4225 vertices; triangles need 6 indices per
			// cell, 6 * 4096 = 24576.
			Vector3[] vertices = new Vector3[(max+1)*(max+1)];
			Vector3[] normals = new Vector3[(max+1)*(max+1)];
			Vector2[] uv = new Vector2[(max+1)*(max+1)];
			int[] triangles = new int[6*(max)*(max)];
		
			Color32 dummyfarbe;
			dummyfarbe.r = 255;
			dummyfarbe.g = 128;
			dummyfarbe.b = 128;
			dummyfarbe.a = 255;
		
			// Finde Heighestmap height level
			float Heighestmap_min = 4096;
			float Heighestmap_max = -4096;

			// Terrain heights are a 1025 x 1025 grid indexed x + z * 1025; the loop bounds must
			// stay at 1024 inclusive to match.
			for (int z=0; z<=1024; z++)
			for (int x=0; x<=1024; x++)
			{
				if (Heighestmap_min > RES.terrain_high[x + z * 1025])Heighestmap_min = RES.terrain_high[x + z * 1025];
				if (Heighestmap_max < RES.terrain_high[x + z * 1025])Heighestmap_max = RES.terrain_high[x + z * 1025];
			}

			// erzeuge Mesh 
			Mesh sky_mesh = new Mesh ();
			sky_mesh.name = "ME_sky";

			/// ERZEUGEN DER VERTEXTABELLEN / UV-Tabellen UND TRIANGLE-Tabelle
			sky_heigth = RES.Cloud_Height;
			// A cloud height of zero falls back to 1024 so the plane never sits at ground level.
			if (sky_heigth == 0) sky_heigth = 1024; // Fallback hoehe 
			float z0 = -18432; // Z-Koordinate bei z=0 index
			// Grid spans -18432 to 24576 on both x and z, so step = 43008 / 64 = 672 units between
			// vertices, matching the note on max.
			float step = (24576 - z0) / max; // Schrittweite in z und x Richtung 24576
			for (int z=0; z<(max+1); z++)
			for (int x=0; x<(max+1); x++)
			{
				int id = x + (max+1) * z;
				
				vertices[id].z = z0 + step * z;
				vertices[id].y = sky_heigth;
				vertices[id].x = z0 + step * x;
				
				uv[id].x = 6.0f * x / max;
				uv[id].y = 6.0f*z/max;


			}
		
			// Pruefen wie die TRIANGLES zu setzen sind und Index in die TRIANGLEtabelle schreiben
			for (int z=0; z<max; z++)
			for (int x=0; x<max; x++)
			{
				int id = x + (max+1) * z;
				// Cell index uses max per row while vertex index uses max+1, because a row of 64
				// cells has 65 vertices.
				int id6 = 6 * (x + (max) * z);
				
				// Each cell (id, id+1, id+max+1, id+max+2) becomes two triangles; the order of
				// indices sets the facing, so reversing it flips which side of the plane renders.
				triangles[id6+2] = id+1; triangles[id6+1] = id; triangles[id6] = id+max+1;
				triangles[id6+5] = id+max+1; triangles[id6+4] = id+1+max+1; triangles[id6+3] = id+1;
				

			}
			
			// uebertrage Vertices und Triangles ans Mesh, sie liegen im Array im lokalen Koordinatensystem der GO
			sky_mesh.vertices = vertices;
			sky_mesh.uv = uv;
			sky_mesh.triangles = triangles;
		
			// globale Uebertraguungvariablen
			GO_skyA = new GameObject ("GO_sky");
			ME_skyA = sky_mesh;
			GO_skyA.AddComponent (typeof(MeshFilter));
			GO_skyA.GetComponent<MeshFilter>().mesh = ME_skyA;
			GO_skyA.AddComponent (typeof(MeshRenderer));
			MeshRenderer meshRendererA = GO_skyA.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			if (RES.Planet == 2) meshRendererA.material.shader = Shader.Find ("Unlit/RMS_UnlitTexSky"); // fuer texture-bild Wolken ungleich allen anderen Planeten
			else meshRendererA.material.shader = Shader.Find ("Unlit/RMS_UnlitTex"); // fuer Farb Wolke
			meshRendererA.material.SetColor ("_MyFogColor", RES.Fog_Color);
			meshRendererA.material.SetFloat ("_MyFogStart", RES.Fog_Distance_Start_Sky);
			meshRendererA.material.SetFloat ("_MyFogLength", RES.Fog_Distance_Length_Sky);
			meshRendererA.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			// Textur setzen
			if (RES.Planet == 2){ meshRendererA.material.SetVector ("_MySkyOffset", sky_tex_offset);}
			meshRendererA.material.mainTexture = RES.skytex;
			meshRendererA.material.color = Color.white;
		}

		// sky offset basierend auf Wind
		int windkompass = RES.Wind_Direction;									
		// Wind direction is a 16-bit compass: 65536 maps to a full turn, e.g. 16384 gives pi/2.
		float windkompass_rad = 2 * Mathf.PI * (windkompass) / 65536.0f;
		float sinn = Mathf.Sin (windkompass_rad);
		float cosi = Mathf.Cos (windkompass_rad);
		
		// offset add variable berechnen
		float laengehalbe = RES.Wind_Speed / 65536.0f;		
		laengehalbe = laengehalbe / 12f;
		// Clamping to 0.00022 keeps the clouds moving even with no wind; planet 4 always uses this
		// minimum regardless of wind.
		if (laengehalbe < 0.00022f) laengehalbe = 0.00022f;
		if (RES.Planet == 4) laengehalbe = 0.00022f;// Gleiche Minimal

		// Berechnen des sky x und y addieren pro Frame
		sky_add.x = cosi * laengehalbe; 		// bei 0 Richtung soll es nach vorne gehen, festgelegt wie physics das auslegt
		sky_add.y = -1 * sinn * laengehalbe; // mit vorzeichen fuer vom Blick her richtigen verlauf

		sky_tex_direction = windkompass;

		if (TN_Menu.Calculate_Shadows && TN_Menu.Calculate_Shadows_Sunangle > 20) // Nur wenn echte Shadows gerechnet werden
		{
			SUNSPRITE_VX = new Vector3[4];
			SUNSPRITE_UV = new Vector2[4];
			int[] sun_triangles = new int[6];
			
			float abstand = 42f;
			float winkel = 1.7f;
			SUNSPRITE_DISTANCE = 2000f;

			// Sun angle 25 and 75 override the defaults; any other angle above 20 keeps winkel
			// 1.7, distance 2000 and size 42.
			if (TN_Menu.Calculate_Shadows_Sunangle == 25) {winkel = 0.7f; SUNSPRITE_DISTANCE = 2000f; abstand = 42f;} // BIS wo hin fast Senkrecht
			if (TN_Menu.Calculate_Shadows_Sunangle == 75) {winkel = 2.7f; SUNSPRITE_DISTANCE = 1000f; abstand = 24f;}
			
			// Berechne die Sonneposition
			SUNSPRITE_DIR.x = 3f * TN_Menu.Calculate_Shadows_Sun_y; // nicht logisch, aber notwendig, wie die Sonne dann da steht
			SUNSPRITE_DIR.y = winkel;
			SUNSPRITE_DIR.z = 3f * TN_Menu.Calculate_Shadows_Sun_x;

			SUNSPRITE_DIR.Normalize(); // machen und die Normale wird uebergeben -> Bildschirm Richtung Kamera Richtung
			SUNSPRITE_Y = TN_Menu.Calculate_Shadows_Sun_z;
		// Vertices erzeugen 
			float dummyz = abstand;
			Vector3 dummyvector = new Vector3(abstand,0,0);
			
			// The quad is 2 * abstand wide and tall, centred on the object origin in its local x-y
			// plane.
			SUNSPRITE_VX[0] = new Vector3(-1 * abstand, dummyz ,0);
			SUNSPRITE_VX[1] = new Vector3(abstand, dummyz ,0);
			SUNSPRITE_VX[2] = new Vector3(abstand, -1 * dummyz,0);
			SUNSPRITE_VX[3] = new Vector3(-1 * abstand, -1 * dummyz,0);
			
		// UVs zuweisen
			SUNSPRITE_UV[0] = new Vector2(0,1f/2f);
			SUNSPRITE_UV[1] = new Vector2(1f/2f,1f/2f);
			SUNSPRITE_UV[2] = new Vector2(1f/2f,0f);
			SUNSPRITE_UV[3] = new Vector2(0f,0f);
			
			if (RES.Planet == 1)
			{// Wuste
				SUNSPRITE_UV[0] = new Vector2(1f/2f,1f/2f);
				SUNSPRITE_UV[1] = new Vector2(1f,1f/2f);
				SUNSPRITE_UV[2] = new Vector2(1f,0f);
				SUNSPRITE_UV[3] = new Vector2(1f/2f,0f);
			}
			if (RES.Planet == 2)
			{// Desminas
				SUNSPRITE_UV[0] = new Vector2(0f,1f);
				SUNSPRITE_UV[1] = new Vector2(1f/2f,1f);
				SUNSPRITE_UV[2] = new Vector2(1f/2f,1f/2f);
				SUNSPRITE_UV[3] = new Vector2(0f,1f/2f);
			}
			if (RES.Planet == 3)
			{// Mammut
				SUNSPRITE_UV[0] = new Vector2(1f/2f,1f);
				SUNSPRITE_UV[1] = new Vector2(1f,1f);
				SUNSPRITE_UV[2] = new Vector2(1f,1f/2f);
				SUNSPRITE_UV[3] = new Vector2(1f/2f,1f/2f);
			}


		// Triangles zuweisen
			sun_triangles[0] = 2; sun_triangles[1] = 1; sun_triangles[2] = 0;
			sun_triangles[3] = 3; sun_triangles[4] = 2; sun_triangles[5] = 0; 
			

		// Objekt bzw Mesh erzeugen
			SUNSPRITE_MESH = new Mesh ();
			SUNSPRITE_MESH.name = "SUN_SPRITE";
			
			SUNSPRITE_MESH.vertices = SUNSPRITE_VX;
			SUNSPRITE_MESH.uv = SUNSPRITE_UV;
			SUNSPRITE_MESH.triangles = sun_triangles;
			
		
			
			SUNSPRITE = new GameObject ("GO_SUNSPRITE");
			SUNSPRITE.AddComponent (typeof(MeshFilter));
			SUNSPRITE.GetComponent<MeshFilter>().mesh = SUNSPRITE_MESH;
			SUNSPRITE.AddComponent (typeof(MeshRenderer));
			MeshRenderer meshRenderer = SUNSPRITE.GetComponent (typeof(MeshRenderer)) as MeshRenderer;
			meshRenderer.material.shader = Shader.Find ("Unlit/Transparent"); // mit Transparenten Teilen "TEX" einer Textur hinter dem TEX Canal
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.material.mainTexture = SUNSPRITE_TEX;
			meshRenderer.material.color = Color.white;
		// GameObject rotieren
			SUNSPRITE.transform.position = Camera.main.transform.position + 2000f * SUNSPRITE_DIR;
			float sun_yaw = 0;

			// Each of the eight compass pairs of sun x/y turns the quad about y in 45 degree steps
			// so it faces back toward the origin; other pairs leave it at 0.
			if (TN_Menu.Calculate_Shadows_Sun_x == 0 && TN_Menu.Calculate_Shadows_Sun_y == -1) sun_yaw = 90;
			if (TN_Menu.Calculate_Shadows_Sun_x == 1 && TN_Menu.Calculate_Shadows_Sun_y == -1) sun_yaw = 135;
			if (TN_Menu.Calculate_Shadows_Sun_x == 1 && TN_Menu.Calculate_Shadows_Sun_y == 0) sun_yaw = 180;
			if (TN_Menu.Calculate_Shadows_Sun_x == 1 && TN_Menu.Calculate_Shadows_Sun_y == 1) sun_yaw = 225;
			if (TN_Menu.Calculate_Shadows_Sun_x == 0 && TN_Menu.Calculate_Shadows_Sun_y == 1) sun_yaw = 270;
			if (TN_Menu.Calculate_Shadows_Sun_x == -1 && TN_Menu.Calculate_Shadows_Sun_y == 1) sun_yaw = 315;
			if (TN_Menu.Calculate_Shadows_Sun_x == -1 && TN_Menu.Calculate_Shadows_Sun_y == 0) sun_yaw = 0;
			if (TN_Menu.Calculate_Shadows_Sun_x == -1 && TN_Menu.Calculate_Shadows_Sun_y == -1) sun_yaw = 45;

			SUNSPRITE.transform.Rotate(0,sun_yaw,0);
			
			SUNSPRITE_aktiv = true;
			SUNSPRITE.SetActive (true);
			
		}
		else SUNSPRITE_aktiv = false;
	}
		void FixedUpdate()
		{
		// Planet 2 scrolls at fixed rates, ignoring wind; the offset set this step is the one
		// computed in the previous step.
		if (RES.Planet == 2)
		{
			// Schnelwolken (desminas)
			MeshRenderer meshRendererA = GO_skyA.GetComponent (typeof(MeshRenderer)) as MeshRenderer;
			meshRendererA.material.SetTextureOffset ("_MainTex", sky_offset);
			meshRendererA.material.SetVector ("_MySkyOffset", sky_tex_offset);
			// sky_offset Berechnen	mit sky_add
			sky_offset.x += 0.00035f; if (sky_offset.x < 0) sky_offset.x+=1; if (sky_offset.x >= 1) sky_offset.x-=1;
			sky_offset.y += 0.0003f; if (sky_offset.y < 0) sky_offset.y+=1; if (sky_offset.y >= 1) sky_offset.y-=1;
			sky_tex_offset.x += 0.001225f; if (sky_tex_offset.x < 0) sky_tex_offset.x+=1; if (sky_tex_offset.x >= 1) sky_tex_offset.x-=1;
			sky_tex_offset.y -= 0.00085f; if (sky_tex_offset.y < 0) sky_tex_offset.y+=1; if (sky_tex_offset.y >= 1) sky_tex_offset.y-=1;
			sky_tex_offset.z -= 0.0009f; if (sky_tex_offset.z < 0) sky_tex_offset.z+=1; if (sky_tex_offset.z >= 1) sky_tex_offset.z-=1;
			sky_tex_offset.w -= 0.00145f; if (sky_tex_offset.w < 0) sky_tex_offset.w+=1; if (sky_tex_offset.w >= 1) sky_tex_offset.w-=1;
		}
		if (RES.Planet == 0 || RES.Planet == 1 || RES.Planet == 5)
		{
			// Langsam weiche Wolken
			// Uebergabe an die Textur offset
			GO_skyA.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", sky_offset);	
			// sky_offset Berechnen	mit sky_add
			sky_offset += sky_add;
		}

		// Planet 4 has no sky plane, so only the shared offset is advanced; GO_skyA must not be
		// touched here.
		if (RES.Planet == 4)
		{
			// sky_Offset aendern
			// Langsam weiche Wolken
			sky_offset += sky_add;
		}


		}
}
