/*
 * Drives one first-person player each frame. Awake places the camera rig on the terrain at the
 * mission drop point, builds the arm, weapon, beam, impact and marker objects, and creates sound
 * clips from the RES sample arrays or from an optional WAV file. It also resets the static weapon,
 * health and input state. Update then reads VR controllers, gamepad, keyboard and mouse and turns
 * them into slope-scaled walking or into jumps and jumpjet flight. It resolves rock and object
 * collisions against grid maps, moves the rig, poses both arms, manages weapon energy and
 * switching, and on firing marches a hit-scan ray that removes trees and damages enemies before it
 * draws the beam. Many fields are public statics so they can be read or set from outside this
 * class, and Update depends on every object and array that Awake creates.
 */
using UnityEngine;
using System.IO;

public class PlayerMovement: MonoBehaviour {

  /// <summary>
  /// Ground speed multiplier applied to every walking and airborne step. Awake overwrites it from
  /// the menu setting, and calc_bodenkoeffizient also uses it to size its look-ahead step.
  /// </summary>
  public static float speed=1.0f;
  /// <summary>
  /// Scales mouse and right-stick turning in flat mode; Awake copies it from the menu.
  /// </summary>
  public static float turn_speed=1.0f;
  /// <summary>
  /// Height increment expected on the next frame from the current vertical speed. Update recomputes
  /// it every frame and sets it to zero while the player is on the ground; it is public so it can
  /// be read outside this class.
  /// </summary>
  public static float precalc_jump=0f;

  /// <summary>
  /// Jumpjet smoke emitter found by name in Awake and kept inactive until a jump starts;
  /// PS_JumpJets is the particle system in its children.
  /// </summary>
  private GameObject GO_JumpJets;
  private ParticleSystem PS_JumpJets;
  /// <summary>
  /// Seconds left for the jumpjet smoke effect. It is set to 3.5 on each jump start and counted
  /// down in Update, which stops emission below 2.6 and hides the emitter below zero.
  /// </summary>
  private float Play_JumpJetSmoke;

  /// <summary>
  /// Camera height above the ground point the player stands on. Awake replaces the initial 1.8 with
  /// 0.2 plus the headset offset in VR, or with 2 otherwise. Update subtracts it before a move and
  /// adds it back afterwards.
  /// </summary>
  public static float hi_add_devel = 1.8f;

  /// <summary>
  /// While set, the jumpjet code applies no gravity to upward flight, and the old jump code
  /// launches with eight times the usual upward speed.
  /// </summary>
  public static bool GoingEvac = false;
  /// <summary>
  /// One-shot request. Update treats it as a jump press, and the jumpjet code clears it after
  /// giving the launch its vertical speed of 1000. Awake clears both evac flags.
  /// </summary>
  public static bool GoingEvacInit = false;


  /// <summary>
  /// Alternates between 0 and 1 so that successive footsteps play two different clips.
  /// </summary>
  private static int LastWalkSound_Num = 0;
  /// <summary>
  /// Time and horizontal camera position of the last footstep. The position's world x is stored in
  /// x and its world z in y of this Vector2, and both values feed the footstep distance test in
  /// Update.
  /// </summary>
  private static float LastWalkSound_Time = 0f;
  private static Vector2 LastWalkSound_Camera_Position;

  /// <summary>
  /// Camera rig found by name in Awake; Update moves it and reads its height.
  /// </summary>
  public static GameObject MY_RIG;
  /// <summary>
  /// Camera and rig positions stored in each Update before the player moves. The camera value lets
  /// the next frame suppress footsteps when the head has not moved, and the rig value pins the
  /// position during escape mode 2.
  /// </summary>
  public static Vector3 Previous_Camera_Position;
  public static Vector3 Previous_RIG_Position;


  /// <summary>
  /// Flat-mode yaw in degrees, kept within 0..360, and pitch, clamped to ±88; Update builds the
  /// camera rotation from these two values.
  /// </summary>
  private float current_head_rotation;
  private float current_head_neigung;
  /// <summary>
  /// Cosine and sine of plus and minus 40 degrees, cached in Awake and used to clamp each arm's
  /// horizontal aim to within 40 degrees of the view direction.
  /// </summary>
  private float cos_plus_max_alpha;
  private float sin_plus_max_alpha;
  private float cos_minus_max_alpha;
  private float sin_minus_max_alpha;


  /// <summary>
  /// Reflective material shared by every arm part when it is assigned. Update later reads each
  /// renderer's material, which gives that renderer its own instance, and sets the cube texture on
  /// it.
  /// </summary>
  private Material ArmMaterial;

  public Mesh ARM_HAND_RECHTS_OBJ;
  private MeshRenderer ARM_HAND_RECHTS_MR;
  private GameObject GO_arm_hand_rechts;

  /// <summary>
  /// Composite texture built in Awake: its colour comes from ARM_RECHTS_TEX_COLOR and its alpha
  /// from the red channel of ARM_RECHTS_TEX_ALPHA.
  /// </summary>
  private Texture2D ARM_RECHTS_TEX;
  public Texture2D ARM_RECHTS_TEX_COLOR;
  public Texture2D ARM_RECHTS_TEX_ALPHA;

  private Cubemap ARM_RECHTS_CUBE;
  public Mesh ARM_RECHTS_OBJ;
  private MeshRenderer ARM_RECHTS_MR;
  private GameObject GO_arm_rechts;

  public Mesh ARM_OBEN_RECHTS_OBJ;
  private MeshRenderer ARM_OBEN_RECHTS_MR;
  private GameObject GO_arm_oben_rechts;

  public Mesh ARM_WEAPON_A_RECHTS_OBJ;
  public Mesh ARM_WEAPON_B_RECHTS_OBJ;

  private MeshFilter ARM_WEAPON_RECHTS_MF;
  private MeshRenderer ARM_WEAPON_RECHTS_MR;
  private GameObject GO_arm_weapon_rechts;

  /// <summary>
  /// Vertex count of weapon mesh A and three buffers of that length. Buffers A and B hold the two
  /// shapes, and C receives the blend that is written back to the mesh during a weapon switch.
  /// </summary>
  private int ARM_WEAPON_RECHTS_VX_NUM;
  private Vector3[] ARM_WEAPON_RECHTS_VX_A;
  private Vector3[] ARM_WEAPON_RECHTS_VX_B;
  private Vector3[] ARM_WEAPON_RECHTS_VX_C;
  /// <summary>
  /// Direction of the weapon morph (1 raises ARM_WEAPON_FAC, -1 lowers it) and the blend weight
  /// between 0 and 1. The weight changes by 0.02 per frame, and only while a switch is in progress.
  /// </summary>
  private int ARM_WEAPON_MODE;
  private float ARM_WEAPON_FAC;


  /// <summary>
  /// Eight animation frames per weapon for the muzzle overlay. Update shows one frame per firing
  /// frame: the red set for weapon 0 and the blue set for weapon 1.
  /// </summary>
  public Texture2D ARM_RECHTS_LASER_TEX_ROT1;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT2;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT3;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT4;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT5;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT6;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT7;
  public Texture2D ARM_RECHTS_LASER_TEX_ROT8;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU1;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU2;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU3;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU4;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU5;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU6;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU7;
  public Texture2D ARM_RECHTS_LASER_TEX_BLAU8;
  public Mesh ARM_RECHTS_LASER_OBJ;
  public MeshRenderer ARM_RECHTS_LASER_MR;
  private GameObject GO_arm_rechts_laser;
  /// <summary>
  /// Index 0..7 of the overlay frame shown next; it advances on each firing frame and wraps at 8.
  /// </summary>
  private int ARM_RECHTS_LASER_ANIM;

  public Mesh ARM_HAND_LINKS_OBJ;
  private MeshRenderer ARM_HAND_LINKS_MR;
  private GameObject GO_arm_hand_links;

  private Cubemap ARM_LINKS_CUBE;
  public Mesh ARM_LINKS_OBJ;
  private MeshRenderer ARM_LINKS_MR;
  private GameObject GO_arm_links;

  public Mesh ARM_OBEN_LINKS_OBJ;
  private MeshRenderer ARM_OBEN_LINKS_MR;
  private GameObject GO_arm_oben_links;
  /// <summary>
  /// Elbow offsets from the last solvable arm pose, stored as (sideways, up, forward). They are
  /// reused when the controller sits too far above or below the shoulder for the 0.3 arm length to
  /// reach.
  /// </summary>
  private Vector3 Ellbogen_rechts_last;
  private Vector3 Ellbogen_links_last;

  /// <summary>
  /// Spike-ball marker created in Awake. Update hides it whenever the right arm is drawn and during
  /// the cube map capture.
  /// </summary>
  public static GameObject GO_arm_dummy;

  public Texture2D OM_TEX;
  public Mesh OM_Spikeball_Bunt_OBJ;
  public Mesh OM_Ball_Bunt_OBJ;
  public Mesh OM_Ball_Blau_OBJ;
  public Mesh OM_Ball_Gelb_OBJ;
  public Mesh OM_Ball_Rot_OBJ;
  public Mesh OM_Ball_Gruen_OBJ;
  public Mesh OM_Pfeil_Bunt_OBJ;

  /// <summary>
  /// Marker objects, public static so they are reachable outside this class. Awake creates the
  /// first six, each with its own mesh and the shared OM_TEX, scaled small and inactive.
  /// </summary>
  public static GameObject GO_OM_1;
  public static GameObject GO_OM_2;
  public static GameObject GO_OM_3;
  public static GameObject GO_OM_4;
  public static GameObject GO_OM_5;
  public static GameObject GO_OM_6;
  public static GameObject GO_OM_7;
  public static GameObject GO_OM_8;
  public static GameObject GO_OM_9;

  /// <summary>
  /// Cube render texture captured once in Update from the drop point and assigned to every arm
  /// material's cube slot. ARM_RT_CUBE_CAM_TIME counts Update calls, and the capture runs when it
  /// equals 2.
  /// </summary>
  public RenderTexture ARM_RT_CUBE_Y;
  public Cubemap ARM_RT_CUBE_M;
  public int ARM_RT_CUBE_CAM_TIME;


  /// <summary>
  /// Stats of the selected weapon, 0 or 1. The range is kept both in metres, which sets the
  /// hit-scan step count, and squared, for comparison with Enemies.Enemy_Dist.
  /// </summary>
  public static int PlayerWeaponSelected;
  public static float PlayerWeaponRange;
  public static float PlayerWeaponRangeInM;
  public static float PlayerWeaponDamage;
  public static float PlayerWeaponFirerate;
  public static float PlayerWeaponEnergy;
  public static float PlayerWeaponEnergyReGen;
  /// <summary>
  /// Firing requires state 1 and starting a switch requires a state below 2. PlayerWeaponSelectTime
  /// holds the Time.time at which state 2 ends.
  /// </summary>
  public static int PlayerWeaponEnergyState;
  public static float PlayerWeaponSelectTime;

  public static float PlayerSensorRange;
  public static int PlayerSensorRangePIX;

  /// <summary>
  /// Health values. Update adds PlayerHealthRegen to PlayerHealth each frame, but only while health
  /// is below 34.375% of PlayerHealthMax.
  /// </summary>
  public static float PlayerHealthMax;
  public static float PlayerHealth;
  public static float PlayerEnergy;
  public static float PlayerEnergyRegen;
  public static float PlayerHealthRegen;


  public static int Enemies_in_SensorRange;

  private float hochrunter;
  private float runspeed;
  private float runspeed_old;
  private float lrspeed;
  private float lrspeed_old;
  /// <summary>
  /// Height above the reference ground. It is added to the current ground height while standing and
  /// to hi_old while airborne; hispeed is the vertical speed that changes it during flight.
  /// </summary>
  private float hioffset;
  /// <summary>
  /// Ground height at takeoff. Airborne height is measured from it, so flight height does not
  /// follow the terrain passing below.
  /// </summary>
  private float hi_old;
  private float hispeed;
  private Vector3 blickrichtung;
  private Vector3 blickrichtung_rechts;
  private Vector3 helper;
  /// <summary>
  /// Horizontal directions captured at takeoff or on a bounce. Airborne movement uses them with
  /// runspeed_old and lrspeed_old instead of live input. Awake sets them to (0,1,0), so their x and
  /// z add no drift before the first takeoff.
  /// </summary>
  private Vector3 blickrichtung_old;
  private Vector3 blickrichtung_rechts_old;
  /// <summary>
  /// 0 while the player stands on the ground and positive while airborne. The old jump code counts
  /// it up to 3 to limit air jumps; the jumpjet code only ever sets it to 1.
  /// </summary>
  private int sprung;
  private float debug_arm_rotation_x;
  private float debug_arm_rotation_y;
  private float debug_arm_rotation_z;

  /// <summary>
  /// Beam mesh of ten vertices in four rows, rebuilt on each firing frame in Update from the shot
  /// direction and beam length.
  /// </summary>
  private GameObject GO_SpielerSchuss;
  private MeshFilter GO_SpielerSchuss_MF;
  private MeshRenderer GO_SpielerSchuss_MR;
  private Mesh ME_SpielerSchuss;
  private Vector3[] VX_SpielerSchuss;
  private Vector2[] UV_SpielerSchuss;
  private int[] TRIS_SpielerSchuss;
  /// <summary>
  /// U offset scrolled on each firing frame and wrapped into 0..1 to animate the beam texture.
  /// </summary>
  private float schussaniuv;

  public Texture2D laser_tex_rot;
  public Texture2D laser_tex_blau;

  /// <summary>
  /// Impact quad placed near the end of the beam and given a new random scale and rotation on each
  /// firing frame.
  /// </summary>
  private GameObject SpielerSchussBrizzle;
  public Texture2D SpielerSchussBrizzle_TEX_ROT;
  public Texture2D SpielerSchussBrizzle_TEX_BLAU;
  private MeshRenderer SpielerSchussBrizzle_MR;
  private Mesh SpielerSchussBrizzle_MESH;
  private Vector3[] SpielerSchussBrizzle_VX;
  private Vector2[] SpielerSchussBrizzle_UV;
  private int[] SpielerSchussBrizzle_TRIS;

  /// <summary>
  /// Non-spatial audio source for weapon fire. SpielerSchuss_nexttime is the Time.time after which
  /// the current clip has finished, so a held trigger restarts the clip only then.
  /// </summary>
  private static AudioSource SpielerSchuss_aud;
  private static AudioClip[] SpielerSchuss_clip;
  private static float[] SpielerSchuss_clip_length;
  private static float SpielerSchuss_nexttime;

  /// <summary>
  /// Size of the player sound pool. Each source in SpielerSound_aud becomes free once Time.time
  /// passes its SpielerSound_nexttime entry.
  /// </summary>
  public static int SpielerSoundsQuellen = 8;
  public static AudioSource[] SpielerSound_aud;
  public static AudioClip[] SpielerSound_clip;
  public static float[] SpielerSound_clip_length;
  public static float[] SpielerSound_nexttime;


  /// <summary>
  /// Music decoded from a WAV file in Awake and replayed by Update whenever tn_music_next_time has
  /// passed.
  /// </summary>
  private static AudioClip tn_music;
  private static float[] tn_music_data;
  private static float tn_music_length;
  private static float tn_music_next_time;
  private static AudioSource tn_music_as;

  /// <summary>
  /// Rain clip. Awake may replace it with a clip built from RES sound 22, and Update replays
  /// whichever clip is in use after that clip's length.
  /// </summary>
  public AudioClip tn_rain;
  private static float tn_rain_next_time;
  private AudioSource tn_rain_as;
  private AudioClip tn_rain_full;



  /// <summary>
  /// Right and left controller objects and tracker components. contr_left, contr_right and
  /// xbox_contr tell Update which inputs to read; this class only reads these fields and never
  /// assigns them.
  /// </summary>
  public static SteamVR_TrackedController VR_contr_left;
  public static SteamVR_TrackedController VR_contr_right;
  public static GameObject controller_left;
  public static GameObject controller_right;

  public static bool contr_left;
  public static bool contr_right;
  public static bool xbox_contr;

  private Vector3 contr_pos;
  private bool contr_gripped;
  private bool contr_triggerPressed;
  private bool contr_menuPressed;
  private bool contr_padPressed;
  /// <summary>
  /// Rising-edge flags. Each is true only on the frame its button goes from released to pressed,
  /// and Update derives it from the current state and the matching _last value.
  /// </summary>
  private bool contr_gripped_once;
  private bool contr_triggerPressed_once;
  private bool contr_menuPressed_once;
  private bool contr_padPressed_once;
  private bool contr_gripped_last;
  private bool contr_triggerPressed_last;
  private bool contr_menuPressed_last;
  private bool contr_padPressed_last;

  private Vector3 contl_pos;
  private bool contl_gripped;
  private bool contl_triggerPressed;
  private bool contl_menuPressed;
  private bool contl_padPressed;
  private bool contl_gripped_once;
  private bool contl_triggerPressed_once;
  private bool contl_menuPressed_once;
  private bool contl_padPressed_once;
  private bool contl_gripped_last;
  private bool contl_triggerPressed_last;
  private bool contl_menuPressed_last;
  private bool contl_padPressed_last;

  /// <summary>
  /// Hysteresis state for the gamepad left trigger (pressed above 0.8, released below 0.3) and for
  /// flicks of the right touchpad's pad_x.
  /// </summary>
  private bool xbox_TriggerPressed_last;
  private bool xbox_TriggerPressed_once;
  private bool touchpad_r_is_up_last;
  private bool touchpad_r_is_down_last;

  /// <summary>
  /// Set for one frame when the target-select input is pressed; public so it can be read outside
  /// this class.
  /// </summary>
  public static bool select_target_pressed;

  /// <summary>
  /// Aim point 30 units ahead of the active controller or camera. Right-arm posing, left-arm posing
  /// and the fallback shot direction all share it.
  /// </summary>
  private Vector3 expos;

  /// <summary>
  /// Set by update_walking_on_water each frame. It selects the water footstep and landing sounds
  /// and halves ground speed.
  /// </summary>
  private bool walking_on_water;

  /// <summary>
  /// Maps a world position to the terrain grid at 6 units per cell with a row stride of 1025. It
  /// flags water only when RES.Planet_R is 0 and the cell's texture id is 0 to 3. For position
  /// (3000, y, 1200) the z cell is 200 and the x cell is 500, giving index 200 + 500*1025 = 512700.
  /// The flag is cleared first, so it is false on any other planet.
  /// </summary>
  void update_walking_on_water (Vector3 aktuelle_pos) {
    int z = (int) (aktuelle_pos.z/6f); 
    int x = (int) (aktuelle_pos.x/6f); 
    int tex = (int) RES.terrain_tex[z+(x*1025)];
    walking_on_water = false;
    if (RES.Planet_R == 0) {
      if ( (tex == 0) || (tex == 1) || (tex == 2) || (tex == 3) ) {
        walking_on_water = true;
      }
    }
  }

  /// <summary>
  /// Returns rundir scaled by a ground factor taken from the slope one step ahead. The step is
  /// speed*deltaTime long, along richtung, in the sign of rundir. Concrete mode gives 1 and water
  /// gives 0.5. A rise k per unit of step gives 1/(1+k), squared because it is below 1; a drop
  /// gives 1 - k, capped at 1.5. So k = 1 gives 0.5 squared, 0.25; k = -0.3 gives 1.3; k = -1 gives
  /// 2, capped to 1.5. aktuelle_pos is a struct copy, so the caller's vector is unchanged.
  /// </summary>
  float calc_bodenkoeffizient (Vector3 aktuelle_pos, Vector3 richtung, float rundir, bool debug) {
    float bk = 1f;

    if (TN_Menu.Walk_on_Congrete) { 
      bk = 1f;
    }
    else {
      if (walking_on_water) {
        bk = 0.5f;
      }
      else {
        // Outside VR the start height is the camera height, so the terrain read ahead adds
        // hioffset and hi_add_devel to compare like with like. In VR both heights are raw terrain
        // reads.
        float akt_hi = aktuelle_pos.y;
        if (TN_Menu.VR_Mode) {akt_hi = PrepareTerrain.READ_HIGH (aktuelle_pos.x, aktuelle_pos.z);}
        float rund = 1f;
        if (rundir < 0f) {rund = -1f;}
        float dt = PlayerMovement.speed*Time.deltaTime;
        aktuelle_pos.x = aktuelle_pos.x +(richtung.x*rund*dt);
        aktuelle_pos.z = aktuelle_pos.z +(richtung.z*rund*dt);
        float neu_hi;
        if (TN_Menu.VR_Mode) { neu_hi = PrepareTerrain.READ_HIGH (aktuelle_pos.x, aktuelle_pos.z); }
        else { neu_hi = PrepareTerrain.READ_HIGH (aktuelle_pos.x, aktuelle_pos.z) + hioffset + PlayerMovement.hi_add_devel; }
      
        // Height change per unit of horizontal step. Dividing by dt keeps the factor independent
        // of frame rate and speed setting.
        float koeffizient = (neu_hi -akt_hi)/dt;
        if (koeffizient > 0f) {bk = 1f/(1f+koeffizient);}
        else {bk = 1f - koeffizient;}
        if (bk < 1.0) {bk = bk*bk;}
        if (bk > 1.5f) {bk = 1.5f;}
      }
    }
    return rundir*bk;
  }

  /// <summary>
  /// Reads the RES terrain and sound arrays and TN_Menu settings, so these must already be filled.
  /// It creates every object, clip and buffer that Update touches, and leaves the player airborne
  /// above the drop point.
  /// </summary>
  void Awake () {
    Vector3 playerpos = new Vector3(0f,0f,0f);

    GoingEvac = false;
    GoingEvacInit = false;

    GO_JumpJets = GameObject.Find("PS_JumpJet");
    GO_JumpJets.transform.position = Camera.main.transform.position +(1f*Camera.main.transform.forward);
    GO_JumpJets.SetActive(false);
    PS_JumpJets = GO_JumpJets.GetComponentInChildren<ParticleSystem>();
    PS_JumpJets.Stop();
    Play_JumpJetSmoke = 0f;

    MY_RIG = GameObject.Find("[CameraRig]");
    speed=TN_Menu.Player_Speed;
    turn_speed=TN_Menu.Player_TurnSpeed;
    
    // The drop point's y becomes world x and its x becomes world z.
    playerpos.x =RES.MISS_droppoint.y; 
    playerpos.z =RES.MISS_droppoint.x;

    // 40 degrees in radians; cos 40° is about 0.766 and sin 40° about 0.643.
    float max_alpha=40f*Mathf.PI/180f;
    cos_plus_max_alpha=Mathf.Cos(max_alpha);
    sin_plus_max_alpha=Mathf.Sin(max_alpha);
    cos_minus_max_alpha=Mathf.Cos(-max_alpha);
    sin_minus_max_alpha=Mathf.Sin(-max_alpha);

    // Bilinear height at the drop point from the four surrounding grid heights. For world x 3003
    // and z 1209, x/6 = 500.5 and z/6 = 201.5. Both fractions are 0.5, so hi is the average of the
    // four corners.
    float z= playerpos.z/6f;
    float x= playerpos.x/6f;
    int bottomleft_z = (int) (z);
    int bottomleft_x = (int) (x);
    z = z - bottomleft_z;
    x = x - bottomleft_x;
    float rechtsoben = RES.terrain_high [ (bottomleft_z+1) + (bottomleft_x+1)*1025 ];
    float linkesoben = RES.terrain_high [ (bottomleft_z+0) + (bottomleft_x+1)*1025 ];
    float rechtsunten = RES.terrain_high [ (bottomleft_z+1) + (bottomleft_x+0)*1025 ];
    float linkesunten = RES.terrain_high [ (bottomleft_z+0) + (bottomleft_x+0)*1025 ];
    float hi = (1f -x) * ( (1f -z) * linkesunten + z * rechtsunten ) + x * ( (1f -z) * linkesoben + z * rechtsoben );

    hi_old=hi;
    // Start height above the ground: 2 when the drop is skipped, else 400. Setting sprung to 1
    // below makes the player descend from there through the flight code until landing.
    if (TN_Menu.Skip_Drop) {hioffset=2f;}
    else {hioffset=400f;}
    hispeed=0f;
    runspeed_old=0f;
    lrspeed=0f;
    lrspeed_old=0f;
    // Vertical unit vectors with zero x and z, so any horizontal movement derived from them before
    // the first takeoff is zero.
    blickrichtung_old.x=0f;
    blickrichtung_old.y=1f;
    blickrichtung_old.z=0f;
    blickrichtung_rechts_old.x=0f;
    blickrichtung_rechts_old.y=1f;
    blickrichtung_rechts_old.z=0f;
    sprung=1;      
    

    /*******************************************************

      Player

    *********************************************************/
    playerpos.y= hi + hioffset;
    transform.position=playerpos;


    /*******************************************************

      Arme

    *********************************************************/  
    GO_arm_dummy = new GameObject("GO_arm_dummy");
    // The dummy marker uses a transparent overlay shader, and the six markers below use
    // Unlit/Texture. All of them share OM_TEX, cast no shadows and start inactive.
    GO_arm_dummy.AddComponent(typeof(MeshFilter));
    GO_arm_dummy.GetComponent<MeshFilter>().mesh=OM_Spikeball_Bunt_OBJ;  
    MeshRenderer OM_MR = GO_arm_dummy.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    GO_arm_dummy.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
    GO_arm_dummy.SetActive(false);

    GO_OM_1 = new GameObject("GO_OM_1");
    GO_OM_1.AddComponent(typeof(MeshFilter));
    GO_OM_1.GetComponent<MeshFilter>().mesh=OM_Ball_Bunt_OBJ;  
    OM_MR = GO_OM_1.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/Texture");  
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    GO_OM_1.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
    GO_OM_1.SetActive(false);

    GO_OM_2 = new GameObject("GO_OM_2");
    GO_OM_2.AddComponent(typeof(MeshFilter));
    GO_OM_2.GetComponent<MeshFilter>().mesh=OM_Ball_Blau_OBJ;  
    OM_MR = GO_OM_2.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/Texture");  
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    GO_OM_2.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
    GO_OM_2.SetActive(false);

    GO_OM_3 = new GameObject("GO_OM_3");
    GO_OM_3.AddComponent(typeof(MeshFilter));
    GO_OM_3.GetComponent<MeshFilter>().mesh=OM_Ball_Gelb_OBJ;  
    OM_MR = GO_OM_3.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/Texture");  
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    GO_OM_3.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
    GO_OM_3.SetActive(false);

    GO_OM_4 = new GameObject("GO_OM_4");
    GO_OM_4.AddComponent(typeof(MeshFilter));
    GO_OM_4.GetComponent<MeshFilter>().mesh=OM_Ball_Rot_OBJ;  
    OM_MR = GO_OM_4.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/Texture");  
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    GO_OM_4.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
    GO_OM_4.SetActive(false);

    GO_OM_5 = new GameObject("GO_OM_5");
    GO_OM_5.AddComponent(typeof(MeshFilter));
    GO_OM_5.GetComponent<MeshFilter>().mesh=OM_Ball_Gruen_OBJ;  
    OM_MR = GO_OM_5.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/Texture");  
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    GO_OM_5.transform.localScale = new Vector3(0.08f,0.08f,0.08f);
    GO_OM_5.SetActive(false);

    GO_OM_6 = new GameObject("GO_OM_6");
    GO_OM_6.AddComponent(typeof(MeshFilter));
    GO_OM_6.GetComponent<MeshFilter>().mesh=OM_Pfeil_Bunt_OBJ;  
    OM_MR = GO_OM_6.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    OM_MR.material.shader=Shader.Find ("Unlit/Texture");  
    OM_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    OM_MR.material.mainTexture = OM_TEX;
    // The arrow marker is scaled to a tenth of the ball markers.
    GO_OM_6.transform.localScale = new Vector3(0.008f,0.008f,0.008f);
    GO_OM_6.SetActive(false);

    // Builds a w×w RGBA texture using the colour texture's width for both sides, so both source
    // textures must be readable and at least w×w. Each pixel takes RGB from the colour texture and
    // alpha from the other texture's red channel.
    int w = ARM_RECHTS_TEX_COLOR.width;
    ARM_RECHTS_TEX = new Texture2D(w,w, TextureFormat.RGBA32, false);
    Color[] pix = new Color[w*w];
    for(int y=0;y<w;y++) {
      for(int px=0;px<w;px++) {
        Color bunt = ARM_RECHTS_TEX_COLOR.GetPixel (px, y);
        Color braunweis = ARM_RECHTS_TEX_ALPHA.GetPixel (px, y);
        pix[px+w*y] = new Color (bunt.r, bunt.g, bunt.b, braunweis.r);
      }
    }    
    ARM_RECHTS_TEX.SetPixels (pix);
    // Apply(false) uploads the pixels without generating mipmaps, which matches a texture created
    // without mipmaps.
    ARM_RECHTS_TEX.wrapMode=TextureWrapMode.Repeat;
    ARM_RECHTS_TEX.filterMode=FilterMode.Bilinear;
    ARM_RECHTS_TEX.Apply(false);

    // The light direction (0,1,1) normalises to about (0, 0.707, 0.707). It and the two light
    // factors are passed through SetColor as colour properties of the shader.
    ArmMaterial = new Material(Shader.Find("RMX_Reflect_Diffuse"));
    ArmMaterial.mainTexture = ARM_RECHTS_TEX;
    ArmMaterial.SetTexture ("_Cube", ARM_RECHTS_CUBE);
    ArmMaterial.color=new Color (1f,1f,1f);
    Vector3 Lightdirection = new Vector3(0f,1f,1f);
    Lightdirection.Normalize();
    float lux = 0.5f; float luy = 0.5f;
    ArmMaterial.SetColor("_MyLightDir", new Color(Lightdirection.x, Lightdirection.y, Lightdirection.z,0f));
    ArmMaterial.SetColor("_MyLightFac", new Color(lux, luy, 0f, 0f));   

    // Each arm part gets its own object with a MeshFilter and a MeshRenderer using ArmMaterial.
    // All of them stay inactive until Update poses them.
    ARM_RECHTS_MR = null;
    GO_arm_rechts = new GameObject("GO_arm_rechts");
    GO_arm_rechts.AddComponent(typeof(MeshFilter));
    GO_arm_rechts.GetComponent<MeshFilter>().mesh=ARM_RECHTS_OBJ;  
    ARM_RECHTS_MR = GO_arm_rechts.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_RECHTS_MR.material = ArmMaterial;
    GO_arm_rechts.SetActive(false);

    ARM_HAND_RECHTS_MR = null;
    GO_arm_hand_rechts = new GameObject("GO_arm_hand_rechts");
    GO_arm_hand_rechts.AddComponent(typeof(MeshFilter));
    GO_arm_hand_rechts.GetComponent<MeshFilter>().mesh=ARM_HAND_RECHTS_OBJ;  
    ARM_HAND_RECHTS_MR = GO_arm_hand_rechts.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_HAND_RECHTS_MR.material = ArmMaterial;
    GO_arm_hand_rechts.SetActive(false);    

    ARM_OBEN_RECHTS_MR = null;
    GO_arm_oben_rechts = new GameObject("GO_arm_oben_rechts");
    GO_arm_oben_rechts.AddComponent(typeof(MeshFilter));
    GO_arm_oben_rechts.GetComponent<MeshFilter>().mesh=ARM_OBEN_RECHTS_OBJ;  
    ARM_OBEN_RECHTS_MR = GO_arm_oben_rechts.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_OBEN_RECHTS_MR.material = ArmMaterial;
    GO_arm_oben_rechts.SetActive(false); 

    ARM_WEAPON_RECHTS_MR = null;
    GO_arm_weapon_rechts = new GameObject("GO_arm_weapon_rechts");
    // The weapon keeps its MeshFilter reference so its vertices can be morphed later.
    ARM_WEAPON_RECHTS_MF = GO_arm_weapon_rechts.AddComponent(typeof(MeshFilter)) as MeshFilter;
    ARM_WEAPON_RECHTS_MF.mesh=ARM_WEAPON_A_RECHTS_OBJ;  
    ARM_WEAPON_RECHTS_MR = GO_arm_weapon_rechts.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_WEAPON_RECHTS_MR.material = ArmMaterial;
    GO_arm_weapon_rechts.SetActive(false); 

    // Copies mesh A's vertex positions, then switches the filter to mesh B and copies B's
    // positions only if the counts match. Otherwise B's buffer repeats A, so the morph produces no
    // visible change.
    ARM_WEAPON_RECHTS_VX_NUM = ARM_WEAPON_RECHTS_MF.mesh.vertices.Length;
    ARM_WEAPON_RECHTS_VX_A = new Vector3[ARM_WEAPON_RECHTS_VX_NUM];
    ARM_WEAPON_RECHTS_VX_B = new Vector3[ARM_WEAPON_RECHTS_VX_NUM];
    ARM_WEAPON_RECHTS_VX_C = new Vector3[ARM_WEAPON_RECHTS_VX_NUM];

    for (int v=0;v<ARM_WEAPON_RECHTS_VX_NUM;v++) {
      ARM_WEAPON_RECHTS_VX_A[v] = ARM_WEAPON_RECHTS_MF.mesh.vertices[v];
    }      
    ARM_WEAPON_RECHTS_MF.mesh=ARM_WEAPON_B_RECHTS_OBJ;  
    if (ARM_WEAPON_RECHTS_VX_NUM == ARM_WEAPON_RECHTS_MF.mesh.vertices.Length) {
      for (int v=0;v<ARM_WEAPON_RECHTS_VX_NUM;v++) {
        ARM_WEAPON_RECHTS_VX_B[v] = ARM_WEAPON_RECHTS_MF.mesh.vertices[v];
      }
    }
    else {
      Debug.Log("*************** ERROR ******* Tube Meshs sind nicht kompatibel!!");
      for (int v=0;v<ARM_WEAPON_RECHTS_VX_NUM;v++) {
        ARM_WEAPON_RECHTS_VX_B[v] = ARM_WEAPON_RECHTS_VX_A[v];
      }
    }

    // The filter now holds mesh B's topology with A's positions. Blending by index is only
    // meaningful when both meshes have the same vertex count and the same vertex order.
    ARM_WEAPON_RECHTS_MF.mesh.vertices = ARM_WEAPON_RECHTS_VX_A;
    ARM_WEAPON_MODE = 1;  //  ARM_WEAPON_MODE: 1 = Vergrößern   -1 = Verkleinern   0 = Statisch
    ARM_WEAPON_FAC = 0f; //   ARM_WEAPON_FAC = 0f -> VX_A;   ARM_WEAPON_FAC = 1f -> VX_B


    // Muzzle overlay with a transparent shader, no shadows, starting on the first red frame.
    ARM_RECHTS_LASER_MR = null;
    GO_arm_rechts_laser = new GameObject("GO_arm_rechts_laser");
    GO_arm_rechts_laser.AddComponent(typeof(MeshFilter));
    GO_arm_rechts_laser.GetComponent<MeshFilter>().mesh=ARM_RECHTS_LASER_OBJ;  
    ARM_RECHTS_LASER_MR = GO_arm_rechts_laser.AddComponent(typeof(MeshRenderer)) as MeshRenderer;   
    ARM_RECHTS_LASER_MR.material.shader=Shader.Find ("Unlit/Transparent");
    ARM_RECHTS_LASER_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT1;
    ARM_RECHTS_LASER_MR.material.color = Color.white;
    GO_arm_rechts_laser.SetActive(false);
    ARM_RECHTS_LASER_ANIM = 0;    

    ARM_LINKS_MR = null;
    GO_arm_links = new GameObject("GO_arm_links");
    GO_arm_links.AddComponent(typeof(MeshFilter));
    GO_arm_links.GetComponent<MeshFilter>().mesh=ARM_LINKS_OBJ;  
    ARM_LINKS_MR = GO_arm_links.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_LINKS_MR.material = ArmMaterial;
    GO_arm_links.SetActive(false);

    ARM_HAND_LINKS_MR = null;
    GO_arm_hand_links = new GameObject("GO_arm_hand_links");
    GO_arm_hand_links.AddComponent(typeof(MeshFilter));
    GO_arm_hand_links.GetComponent<MeshFilter>().mesh=ARM_HAND_LINKS_OBJ;  
    ARM_HAND_LINKS_MR = GO_arm_hand_links.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_HAND_LINKS_MR.material = ArmMaterial;
    GO_arm_hand_links.SetActive(false);    

    ARM_OBEN_LINKS_MR = null;
    GO_arm_oben_links = new GameObject("GO_arm_oben_links");
    GO_arm_oben_links.AddComponent(typeof(MeshFilter));
    GO_arm_oben_links.GetComponent<MeshFilter>().mesh=ARM_OBEN_LINKS_OBJ;  
    ARM_OBEN_LINKS_MR = GO_arm_oben_links.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    ARM_OBEN_LINKS_MR.material = ArmMaterial;
    GO_arm_oben_links.SetActive(false);                                             

    /*******************************************************

      Schuss

    *********************************************************/  
    VX_SpielerSchuss = new Vector3[10];
    // Ten vertices, ten UVs and ten triangles (thirty indices) for the beam. Update overwrites all
    // positions and UVs on each firing frame, so only the triangle list set here carries over.
    UV_SpielerSchuss = new Vector2[10];
    TRIS_SpielerSchuss = new int[30];
    VX_SpielerSchuss [0] = new Vector3(0f,0f,0f);
    VX_SpielerSchuss [1] = new Vector3(1f,0f,0f);
    VX_SpielerSchuss [2] = new Vector3(2f,0f,0f);
    VX_SpielerSchuss [3] = new Vector3(0f,0.45f,0f);
    VX_SpielerSchuss [4] = new Vector3(1f,0.45f,0f);
    VX_SpielerSchuss [5] = new Vector3(2f,0.45f,0f);
    VX_SpielerSchuss [6] = new Vector3(0f,0.55f,0f);
    VX_SpielerSchuss [7] = new Vector3(1f,0.55f,0f);
    VX_SpielerSchuss [8] = new Vector3(2f,0.55f,0f);
    VX_SpielerSchuss [9] = new Vector3(0f,1f,0f);
    UV_SpielerSchuss [0] = new Vector2(0f,0f);
    UV_SpielerSchuss [1] = new Vector2(6f,0f);
    UV_SpielerSchuss [2] = new Vector2(9f,0f);
    UV_SpielerSchuss [3] = new Vector2(0f,0.45f);
    UV_SpielerSchuss [4] = new Vector2(6f,0.45f);
    UV_SpielerSchuss [5] = new Vector2(9f,0.45f);
    UV_SpielerSchuss [6] = new Vector2(0f,0.55f);
    UV_SpielerSchuss [7] = new Vector2(6f,0.55f);
    UV_SpielerSchuss [8] = new Vector2(9f,0.55f);
    UV_SpielerSchuss [9] = new Vector2(0f,1f);  
    TRIS_SpielerSchuss [0] = 2;
    TRIS_SpielerSchuss [1] = 0;
    TRIS_SpielerSchuss [2] = 3;
    TRIS_SpielerSchuss [3] = 5;
    TRIS_SpielerSchuss [4] = 6;
    TRIS_SpielerSchuss [5] = 8;
    TRIS_SpielerSchuss [6] = 0;
    TRIS_SpielerSchuss [7] = 1;
    TRIS_SpielerSchuss [8] = 3;
    TRIS_SpielerSchuss [9] = 3;
    TRIS_SpielerSchuss [10] = 1;
    TRIS_SpielerSchuss [11] = 4;
    TRIS_SpielerSchuss [12] = 2;
    TRIS_SpielerSchuss [13] = 3;
    TRIS_SpielerSchuss [14] = 5;
    TRIS_SpielerSchuss [15] = 5;
    TRIS_SpielerSchuss [16] = 3;
    TRIS_SpielerSchuss [17] = 6;
    TRIS_SpielerSchuss [18] = 3;
    TRIS_SpielerSchuss [19] = 4;
    TRIS_SpielerSchuss [20] = 6;
    TRIS_SpielerSchuss [21] = 6;
    TRIS_SpielerSchuss [22] = 4;
    TRIS_SpielerSchuss [23] = 7;
    TRIS_SpielerSchuss [24] = 6;
    TRIS_SpielerSchuss [25] = 7;
    TRIS_SpielerSchuss [26] = 8;
    TRIS_SpielerSchuss [27] = 8;
    TRIS_SpielerSchuss [28] = 7;
    TRIS_SpielerSchuss [29] = 9;
    ME_SpielerSchuss = new Mesh();
    ME_SpielerSchuss.name="ME_SpielerSchuss";
    ME_SpielerSchuss.vertices=VX_SpielerSchuss;
    ME_SpielerSchuss.uv=UV_SpielerSchuss;
    ME_SpielerSchuss.triangles=TRIS_SpielerSchuss;
    GO_SpielerSchuss = new GameObject("GO_SpielerSchuss");
    GO_SpielerSchuss_MF = GO_SpielerSchuss.AddComponent (typeof(MeshFilter)) as MeshFilter;
    GO_SpielerSchuss_MF.mesh = ME_SpielerSchuss;
    GO_SpielerSchuss_MR = GO_SpielerSchuss.AddComponent (typeof(MeshRenderer)) as MeshRenderer; 
    GO_SpielerSchuss_MR.material.shader=Shader.Find ("Unlit/Transparent");
    GO_SpielerSchuss_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    // Repeat wrapping is needed because Update sets beam U coordinates beyond 1 and scrolls them.
    laser_tex_rot.wrapMode=TextureWrapMode.Repeat;
    laser_tex_rot.filterMode=FilterMode.Trilinear;
    laser_tex_blau.wrapMode=TextureWrapMode.Repeat;
    laser_tex_blau.filterMode=FilterMode.Trilinear;

    GO_SpielerSchuss_MR.material.mainTexture = laser_tex_rot; 
    GO_SpielerSchuss_MR.material.color =Color.yellow;
    GO_SpielerSchuss.SetActive(false);


    // Shot clips are built from RES sounds 4 and 17; 004 and 017 are plain decimal literals in C#.
    // Each length in seconds is samples divided by sample rate, so 22050 samples at 44100 Hz give
    // 0.5 s.
    SpielerSchuss_clip = new AudioClip[2];
    SpielerSchuss_clip_length = new float[2];

    SpielerSchuss_clip [0] = AudioClip.Create ("PLRSHOTSND0", RES.tn_sounds_length [004], 1, RES.tn_sounds_samplerate [004], false);
    SpielerSchuss_clip [0].SetData (RES.tn_sounds [004], 0);
    SpielerSchuss_clip_length[0] = (float) RES.tn_sounds_length [004] / (float) RES.tn_sounds_samplerate [004];

    SpielerSchuss_clip [1] = AudioClip.Create ("PLRSHOTSND1", RES.tn_sounds_length [017], 1, RES.tn_sounds_samplerate [017], false);
    SpielerSchuss_clip [1].SetData (RES.tn_sounds [017], 0);
    SpielerSchuss_clip_length[1] = (float) RES.tn_sounds_length [017] / (float) RES.tn_sounds_samplerate [017];


    // The shot source sits on the beam object and is non-spatial (spatialBlend 0).
    SpielerSchuss_aud = GO_SpielerSchuss.AddComponent<AudioSource>();    
    SpielerSchuss_aud.spatialize = false;
    SpielerSchuss_aud.spatialBlend = 0.0f;
    SpielerSchuss_aud.volume = TN_Menu.PLAY_SOUND_VOL;
    SpielerSchuss_aud.rolloffMode = AudioRolloffMode.Linear;
    SpielerSchuss_aud.clip = SpielerSchuss_clip[0];
    SpielerSchuss_nexttime=0f;
    schussaniuv = 0f;


    // Impact quad with four corners at ±0.5 and two triangles. Update replaces the corners with a
    // randomly scaled and rotated copy on each firing frame.
    SpielerSchussBrizzle_VX = new Vector3[4];
    SpielerSchussBrizzle_UV = new Vector2[4];
    SpielerSchussBrizzle_TRIS = new int[6];
    SpielerSchussBrizzle_VX [0] = new Vector3(-0.5f,-0.5f,0f);
    SpielerSchussBrizzle_VX [1] = new Vector3( 0.5f,-0.5f,0f);
    SpielerSchussBrizzle_VX [2] = new Vector3( 0.5f, 0.5f,0f);
    SpielerSchussBrizzle_VX [3] = new Vector3(-0.5f, 0.5f,0f);
    SpielerSchussBrizzle_UV [0] = new Vector2(0f,0f);
    SpielerSchussBrizzle_UV [1] = new Vector2(1f,0f);
    SpielerSchussBrizzle_UV [2] = new Vector2(1f,1f);
    SpielerSchussBrizzle_UV [3] = new Vector2(0f,1f);
    SpielerSchussBrizzle_TRIS [0] = 2;
    SpielerSchussBrizzle_TRIS [1] = 1;
    SpielerSchussBrizzle_TRIS [2] = 0;
    SpielerSchussBrizzle_TRIS [3] = 3;
    SpielerSchussBrizzle_TRIS [4] = 2;
    SpielerSchussBrizzle_TRIS [5] = 0;
    SpielerSchussBrizzle_MESH = new Mesh();
    SpielerSchussBrizzle_MESH.name="SpielerSchussBrizzle_MESH";
    SpielerSchussBrizzle_MESH.vertices=SpielerSchussBrizzle_VX;
    SpielerSchussBrizzle_MESH.uv=SpielerSchussBrizzle_UV;
    SpielerSchussBrizzle_MESH.triangles=SpielerSchussBrizzle_TRIS;
    SpielerSchussBrizzle = new GameObject("SpielerSchussBrizzle_GO");
    SpielerSchussBrizzle.AddComponent(typeof(MeshFilter));
    SpielerSchussBrizzle.GetComponent<MeshFilter>().mesh=SpielerSchussBrizzle_MESH;  
    SpielerSchussBrizzle_MR = SpielerSchussBrizzle.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    SpielerSchussBrizzle_MR.material.shader=Shader.Find ("Unlit/Transparent");
    SpielerSchussBrizzle_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    SpielerSchussBrizzle_MR.material.mainTexture = SpielerSchussBrizzle_TEX_ROT; 
    SpielerSchussBrizzle_MR.material.color =Color.yellow;
    SpielerSchussBrizzle.SetActive(true);


    /*******************************************************

      Spieler Sounds

    *********************************************************/  
    SpielerSound_aud = new AudioSource[SpielerSoundsQuellen];
    // Twelve player clips: slots 0 to 7 come from RES sounds 9 to 16 and slots 8 to 11 from sounds
    // 18 to 21. Within this class slot 0 plays on jumps, 4 and 5 as footsteps, 8 and 9 as
    // footsteps on water, 7 on a weapon switch, and 10 and 11 on landing.
    SpielerSound_nexttime=new float[SpielerSoundsQuellen];
    int n = 12;
    SpielerSound_clip = new AudioClip[n];
    SpielerSound_clip_length = new float[n];

    int k;
    GameObject camobj;
    

    int kl = 0;
    int soundnum = 9;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 1;
    soundnum = 10;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 2;
    soundnum = 11;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 3;
    soundnum = 12;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 4;
    soundnum = 13;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 5;
    soundnum = 14;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 6;
    soundnum = 15;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 7;
    soundnum = 16;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 8;
    soundnum = 18;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 9;
    soundnum = 19;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 10;
    soundnum = 20;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];
    kl = 11;
    soundnum = 21;
    SpielerSound_clip [kl] = AudioClip.Create ("PLAYERSND", RES.tn_sounds_length [soundnum], 1, RES.tn_sounds_samplerate [soundnum], false);
    SpielerSound_clip [kl].SetData (RES.tn_sounds [soundnum], 0);
    SpielerSound_clip_length[kl] = (float) RES.tn_sounds_length [soundnum] / (float) RES.tn_sounds_samplerate [soundnum];

    // Eight fully 3D sources (spatialBlend 1) on the ears camera form the pool that
    // Play_SpielerSound picks from. The music and rain sources below are also added to camobj.
    camobj = GameObject.Find("Camera (ears)");
    for (k = 0; k < SpielerSoundsQuellen; k++) {
      SpielerSound_aud[k] = camobj.AddComponent<AudioSource>();    
      SpielerSound_aud[k].spatialize = false;
      SpielerSound_aud[k].spatialBlend = 1.0f;
      SpielerSound_aud[k].volume = TN_Menu.PLAY_SOUND_VOL;
      SpielerSound_aud[k].rolloffMode = AudioRolloffMode.Linear;
      SpielerSound_nexttime[k]=0f;
    }

    // Weapon 0 stats; a range of 70 squared gives 4900. The switch code in Update sets the same
    // values for weapon 0 and its own values for weapon 1, so both places must change together.
    PlayerWeaponSelected = 0;
    PlayerWeaponRangeInM = 70f;
    PlayerWeaponRange = PlayerWeaponRangeInM*PlayerWeaponRangeInM;
    PlayerWeaponDamage = 1f;
    // Energy cost per frame while firing, scaled by the menu multiplier.
    PlayerWeaponFirerate = 0.65f*TN_Menu.PlayerWeaponEnergy_Mult;
    PlayerWeaponEnergy = 100f;
    PlayerWeaponEnergyReGen = 0.5f;
    PlayerWeaponEnergyState = 1; //0 = Fully drained     1 = Ready to shoot    2 = Weapon Switch in Progress
    PlayerWeaponSelectTime = 0f;

    PlayerSensorRangePIX = 61;
    PlayerSensorRange = 136900f;

    PlayerHealthMax=100f;
    PlayerHealth=PlayerHealthMax;
    PlayerEnergy=100f;
    PlayerEnergyRegen=0.015f;
    PlayerHealthRegen=0.015f;

    HUDMapDisplay.MAP_is_visible = false;
    HUDMapDisplay.Helm_is_visible = TN_Menu.Helm_visible;

    current_head_rotation = 0f;
    current_head_neigung = 0f;

    // Replaces the field's initial value of 1.8.
    if (TN_Menu.VR_Mode) {hi_add_devel = 0.2f + TN_Menu.hmd_offset;}
    else {hi_add_devel = 2f;} 

    Enemies_in_SensorRange = 0;

    // Controller buttons start released, so the first pressed frame registers as a rising edge.
    contr_pos = new Vector3 (0f,0f,0f);
    contr_gripped = false;
    contr_menuPressed = false;
    contr_padPressed = false;
    contr_triggerPressed = false;
    contr_gripped_once = false;
    contr_menuPressed_once = false;
    contr_padPressed_once = false;
    contr_triggerPressed_once = false;
    contr_gripped_last = false;
    contr_menuPressed_last = false;
    contr_padPressed_last = false;
    contr_triggerPressed_last = false;

    contl_pos = new Vector3 (0f,0f,0f);
    contl_gripped = false;
    contl_menuPressed = false;
    contl_padPressed = false;
    contl_triggerPressed = false;
    contl_menuPressed_once = false;
    contl_padPressed_once = false;
    contl_triggerPressed_once = false;
    contl_gripped_last = false;
    contl_menuPressed_last = false;
    contl_padPressed_last = false;
    contl_triggerPressed_last = false;

    // Resets the frame counter so the cube map capture happens on the third Update.
    ARM_RT_CUBE_CAM_TIME = 0;

    /****************
    *
    *  Music loading and Play
    * 
    *****************/
    if (TN_Menu.PLAY_MUSIC) {
      // PLAY_MUSIC_OK stays false unless the file passes every header check below, and Update only
      // loops music when it is true.
      TN_Menu.PLAY_MUSIC_OK = false;
      if (TN_Menu.MUSIC_AVAIL==true) {  // ist MUSIC überhaupt da ?
        // Track index by planet: planet 1 uses 4, planet 2 uses 3, planet 3 uses 2, and any other
        // planet uses 1.
        int m = 1;
        if (RES.Planet == 1) {m=4;}
        if (RES.Planet == 2) {m=3;}
        if (RES.Planet == 3) {m=2;}
        using (BinaryReader Reader = new BinaryReader(File.Open(MENURES.ALL_MUSIC[m],FileMode.Open,FileAccess.Read))) {

          // Reads the whole file, then checks it as a PCM WAV with a 44-byte header: the standard
          // RIFF and WAVE tags, a RIFF size plus 8 equal to the file length, a 16-byte fmt chunk,
          // format 1, one or two channels, 8 or 16 bits, the data tag at offset 36, and data that
          // fits in the file. Every check only clears allok, so all of them run, and the file must
          // hold at least 44 bytes.
          byte[] allbytes = new byte[(int) Reader.BaseStream.Length];
          Reader.Read (allbytes, 0, (int) Reader.BaseStream.Length);
          bool allok = true;

          if  (allbytes[0]  != 82) {allok = false;}       
          if  (allbytes[1]  != 73) {allok = false;}       
          if  (allbytes[2]  != 70) {allok = false;}       
          if  (allbytes[3]  != 70) {allok = false;}       

          // Größenabgleich .... Allgemein
          if ( (((allbytes[7]*16777216)+(allbytes[6]*65536)+(allbytes[5]*256)+allbytes[4])+8) != (int) Reader.BaseStream.Length) {allok = false;}

          if  (allbytes[8]  != 87) {allok = false;}     
          if  (allbytes[9]  != 65) {allok = false;}      
          if  (allbytes[10] != 86) {allok = false;}        
          if  (allbytes[11] != 69) {allok = false;}        
          if  (allbytes[12] != 102) {allok = false;}        
          if  (allbytes[13] != 109) {allok = false;}       
          if  (allbytes[14] != 116) {allok = false;}       
          if  (allbytes[15] != 32) {allok = false;}      
        
          // Größenabgleich....  fmt 
          if (  ((allbytes[19]*16777216)+(allbytes[18]*65536)+(allbytes[17]*256)+allbytes[16]) != 16) {allok = false;}

          // Little-endian fields: the format is at bytes 20–21 and the channel count at 22–23. The
          // sample rate is the 32-bit value at bytes 24–27, and bits per sample sit at 34–35.
          int wavform = (allbytes[21]*256)+allbytes[20]; 
          int wavnunchannels = (allbytes[23]*256)+allbytes[22]; 
          if (wavform != 1) {allok = false;}
          if ( (wavnunchannels != 1) && ( wavnunchannels != 2) ) {allok = false;}

          int wavsamplerate = ((allbytes[27]*16777216)+(allbytes[26]*65536)+(allbytes[25]*256)+allbytes[24]); 
          int wavbitpersample = (allbytes[35]*256)+allbytes[34]; 
          switch (wavbitpersample) { case 8:break; case 16:break;  default: allok = false; break;  }

          if  (allbytes[36] != 100) {allok = false;}       
          if  (allbytes[37] != 97) {allok = false;}       
          if  (allbytes[38] != 116) {allok = false;}       
          if  (allbytes[39] != 97) {allok = false;}       
     
          // Byte count of the sample data, which must start at offset 44 and fit inside the file.
          int wavdatalength = ((allbytes[43]*16777216)+(allbytes[42]*65536)+(allbytes[41]*256)+allbytes[40]);

          if (wavdatalength+44 > (int) Reader.BaseStream.Length) {allok = false;}

          if (allok) {
            TN_Menu.PLAY_MUSIC_OK = true;

            // The sample count equals the byte count for 8-bit data and half of it for 16-bit
            // data; it counts the samples of every channel.
            int anzahl_samples = wavdatalength; if (wavbitpersample == 16) {anzahl_samples = wavdatalength/2;}

            tn_music_data = new float[anzahl_samples];

            int ff=44;
            int plus;
            float sample;


            if (wavbitpersample == 8) {   // kein vorzeichen 0..255
              for (k=0; k<anzahl_samples; k++) {
                // Each 8-bit byte minus 127, divided by 128: byte 127 gives 0, 255 gives 1.0 and 0
                // gives about -0.99.
                plus = allbytes[ff]; ff++;
                plus = plus - 127;
                sample = (float) plus / 128.0f;
                tn_music_data [k] = sample;
              }
            }
            if (wavbitpersample == 16) {  // vorzeichen mit 2er komplement  -32768..32767
              for (k=0; k<anzahl_samples; k++) {
                // Each little-endian byte pair is folded to a signed value. Bytes (0x00, 0x80)
                // give 32768, which becomes -32768 and then -1.0; bytes (0xFF, 0x7F) give 32767,
                // about 0.99997.
                plus = allbytes [ff+1]*256 + allbytes [ff]; ff=ff+2;
                if (plus > 32767) {plus=-65536+plus;}
                sample = (float) plus/32768.0f;
                tn_music_data [k] = sample;

              }
            }
            tn_music = AudioClip.Create ("TN_Music", anzahl_samples, wavnunchannels, wavsamplerate, false);
            tn_music.SetData(tn_music_data,0);
            // Playback length in seconds: 882000 stereo samples at 44100 Hz give 10 s. Update
            // restarts the clip once Time.time passes tn_music_next_time.
            tn_music_length = ((float) anzahl_samples / (float) wavnunchannels) / (float) wavsamplerate;

            tn_music_as = camobj.AddComponent<AudioSource>();    
            tn_music_as.spatialize = false;
            tn_music_as.spatialBlend = 0.0f;
            tn_music_as.volume = TN_Menu.PLAY_MUSIC_VOL;
            tn_music_as.rolloffMode = AudioRolloffMode.Linear;
            tn_music_as.clip = tn_music;
            tn_music_as.Play();
            tn_music_next_time = Time.time + tn_music_length;            
          }
          else {
            // A failed check only appends the file name to the startup log and leaves music off.
            File.AppendAllLines("UNIVTNStartupLog.txt", new [] {"ERROR reading wav-file: "+MENURES.ALL_MUSIC[m]});
          }
        }
      }
    }
    /****************
    *
    *  Rain 
    * 
    *****************/
    if (TN_Menu.PLAY_RAIN) {
      // Rain uses its own non-spatial source. Setting tn_rain_next_time one second in the past
      // makes the first Update start it at once.
      tn_rain_as = camobj.AddComponent<AudioSource>();    
      tn_rain_as.spatialize = false;
      tn_rain_as.spatialBlend = 0.0f;
      tn_rain_as.volume = TN_Menu.PLAY_SOUND_VOL;
      tn_rain_as.rolloffMode = AudioRolloffMode.Linear;
      tn_rain_as.clip = tn_rain;
      if (TN_Menu.PLAY_RAIN_FULL) {
        tn_rain_full = AudioClip.Create ("TN_RAIN_FULL_SND", RES.tn_sounds_length [22], 1, RES.tn_sounds_samplerate [22], false);
        tn_rain_full.SetData (RES.tn_sounds [22], 0);
        tn_rain_as.clip = tn_rain_full;
      }
      tn_rain_next_time = Time.time - 1f;
    }


    xbox_TriggerPressed_last = false;
    xbox_TriggerPressed_once = false;
    touchpad_r_is_up_last = false;
    touchpad_r_is_down_last = false;
    precalc_jump = 0f;

  }

  /*****************************
  *
  *    FIND AND PLAY SOUND for Player
  *
  ******************************/
  public static int Play_SpielerSound (int sn) {
    // Plays clip sn on the first pool source whose previous clip has finished and marks that
    // source busy for the clip's length. It returns the source index, or -1 when all sources are
    // busy and the sound is dropped. Setting i to the pool size ends the loop after the first
    // match. sn must be 0..11.
    int i;
    int quelle_einmessen = -1;
    for (i=0; i<PlayerMovement.SpielerSoundsQuellen; i++) {
      if (PlayerMovement.SpielerSound_nexttime[i] < Time.time) { 
        PlayerMovement.SpielerSound_aud[i].clip= PlayerMovement.SpielerSound_clip[sn]; 
        PlayerMovement.SpielerSound_aud[i].Play();
        PlayerMovement.SpielerSound_nexttime[i]=Time.time+PlayerMovement.SpielerSound_clip_length[sn];
        quelle_einmessen=i;
        i = PlayerMovement.SpielerSoundsQuellen;
      }
    }
    return quelle_einmessen;
  }

  
  /// <summary>
  /// Runs once per frame after Awake. It loops music and rain and captures the arm cube map once;
  /// while time is not paused it then handles input, movement, collision, jumping, arms, weapon and
  /// HUD, in that order.
  /// </summary>
  void Update () {

    float x;
    float y;
    float z;
    int xx;
    int zz;
    int xxx;
    int zzz;
    int ij;
    int tile_tex;
    int cell_index;
    int i,j,k;

    Vector3 play_rig_pos = MY_RIG.transform.position;
    Vector3 play_cam_pos = Camera.main.transform.position;
    Vector3 play_cam_dir = Camera.main.transform.TransformDirection(Vector3.forward);
    // Horizontal view direction and its perpendicular (z, 0, -x): a forward of (0,0,1) gives a
    // right of (1,0,0).
    Vector3 cam_forward = new Vector3(play_cam_dir.x, 0f, play_cam_dir.z).normalized;   
    Vector3 cam_right;
    cam_right.x = cam_forward.z;
    cam_right.y = 0f;
    cam_right.z =- cam_forward.x;
    Vector3 new_rigpos;

    // Play Music Sound again / loop ?
    if (TN_Menu.PLAY_MUSIC_OK == true) {
      // Music is looped by hand: the clip is replayed once its computed length has passed.
      if (Time.time > tn_music_next_time) {
        tn_music_as.Play();
        tn_music_next_time = Time.time + tn_music_length;      
      } 
    }
    // Play Rain Sound again / loop ?
    if (TN_Menu.PLAY_RAIN == true) {
      if (Time.time > tn_rain_next_time) {
        tn_rain_as.Play();
        if (TN_Menu.PLAY_RAIN_FULL == false) {tn_rain_next_time = Time.time + tn_rain.length;}
        else {tn_rain_next_time = Time.time + tn_rain_full.length;}
      } 
    }


    // Only on the frame when the counter is 2, the third Update after Awake, the scene is rendered
    // once into a 512-pixel cube map from 1.4 above the ground at the drop point. Arms and HUD
    // parts are hidden during the render, so they are left out of the reflection, and each part's
    // previous active state is restored afterwards.
    int wunschcubemap = 512;
    if (ARM_RT_CUBE_CAM_TIME == 2) {
      bool ARM_RECHTS_MR_visible = GO_arm_rechts.activeSelf; GO_arm_rechts.SetActive(false);
      bool ARM_OBEN_RECHTS_MR_visible = GO_arm_oben_rechts.activeSelf; GO_arm_oben_rechts.SetActive(false);
      bool ARM_HAND_RECHTS_MR_visible = GO_arm_hand_rechts.activeSelf; GO_arm_hand_rechts.SetActive(false);
      bool ARM_LINKS_MR_visible = GO_arm_links.activeSelf; GO_arm_links.SetActive(false);
      bool ARM_OBEN_LINKS_MR_visible = GO_arm_oben_links.activeSelf; GO_arm_oben_links.SetActive(false);
      bool ARM_HAND_LINKS_MR_visible = GO_arm_hand_links.activeSelf; GO_arm_hand_links.SetActive(false);
      bool HUD_DUMMY_visible = GO_arm_dummy.activeSelf; GO_arm_dummy.SetActive(false);
      bool HUD_TARGETCROSS_visible = HUDMapDisplay.HUDTARGETCROSS.activeSelf; HUDMapDisplay.HUDTARGETCROSS.SetActive(false);
      // A HUD part is saved and hidden only when its menu option shows it, and only those parts
      // are restored.
      bool HUD_HEALTH_visible = false; if (TN_Menu.Show_Health) {HUD_HEALTH_visible = HUDMapDisplay.HUDHEALTH.activeSelf; HUDMapDisplay.HUDHEALTH.SetActive(false);}
      bool HUD_WAFFE_visible = false; if (TN_Menu.Show_Weapon) {HUD_WAFFE_visible = HUDMapDisplay.HUDWEAPON.activeSelf; HUDMapDisplay.HUDWEAPON.SetActive(false);}
      bool HUD_ENERGY_visible = false; if (TN_Menu.Show_WeaponEnergy) {HUD_ENERGY_visible = HUDMapDisplay.HUDENERGY.activeSelf; HUDMapDisplay.HUDENERGY.SetActive(false);}
      bool HUD_KOMPASS_visible = false; if (TN_Menu.Kompass_Mode > 0) {HUD_KOMPASS_visible = HUDMapDisplay.HUDKOMPASS.activeSelf; HUDMapDisplay.HUDKOMPASS.SetActive(false);}

      GameObject CubeMapCamGO = new GameObject("CubeCamera");
      CubeMapCamGO.AddComponent<Camera>();

      Vector3 cubemappos = new Vector3(0f,0f,0f);
      cubemappos.x =RES.MISS_droppoint.y;
      cubemappos.z =RES.MISS_droppoint.x;
      cubemappos.y= PrepareTerrain.READ_HIGH(cubemappos.x,cubemappos.z)+1.4f;

      CubeMapCamGO.transform.position = cubemappos;
      CubeMapCamGO.transform.rotation = Quaternion.identity;

      Camera CubeMapCam = CubeMapCamGO.GetComponent<Camera>();
      CubeMapCam.farClipPlane = 50000f;
      CubeMapCam.enabled = false;

      ARM_RT_CUBE_Y = new RenderTexture (wunschcubemap, wunschcubemap, 0, RenderTextureFormat.ARGB32);
      ARM_RT_CUBE_Y.useMipMap = true;
      ARM_RT_CUBE_Y.anisoLevel = 0;
      ARM_RT_CUBE_Y.dimension = UnityEngine.Rendering.TextureDimension.Cube;
      ARM_RT_CUBE_Y.hideFlags = HideFlags.HideAndDontSave;
      // The temporary camera is disabled so it renders only this capture, and is then destroyed
      // immediately.
      CubeMapCamGO.GetComponent<Camera>().RenderToCubemap(ARM_RT_CUBE_Y);

      DestroyImmediate(CubeMapCamGO);

      GO_arm_oben_rechts.SetActive(ARM_OBEN_RECHTS_MR_visible);
      GO_arm_rechts.SetActive(ARM_RECHTS_MR_visible);
      GO_arm_hand_rechts.SetActive(ARM_HAND_RECHTS_MR_visible);
      GO_arm_oben_links.SetActive(ARM_OBEN_LINKS_MR_visible);
      GO_arm_links.SetActive(ARM_LINKS_MR_visible);
      GO_arm_hand_links.SetActive(ARM_HAND_LINKS_MR_visible);
      GO_arm_dummy.SetActive(HUD_DUMMY_visible);
      HUDMapDisplay.HUDTARGETCROSS.SetActive(HUD_TARGETCROSS_visible);
      if (TN_Menu.Show_Health) {HUDMapDisplay.HUDHEALTH.SetActive(HUD_HEALTH_visible);}
      if (TN_Menu.Show_Weapon) {HUDMapDisplay.HUDWEAPON.SetActive(HUD_WAFFE_visible);}
      if (TN_Menu.Show_WeaponEnergy) {HUDMapDisplay.HUDENERGY.SetActive(HUD_ENERGY_visible);}
      if (TN_Menu.Kompass_Mode > 0) {HUDMapDisplay.HUDKOMPASS.SetActive(HUD_KOMPASS_visible);}

      // Waffenoberfläche zuweisen.
      ARM_RECHTS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);
      // Each renderer's material is set separately, because reading MeshRenderer.material gives
      // each renderer its own instance.
      ARM_HAND_RECHTS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);
      ARM_OBEN_RECHTS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);
      ARM_WEAPON_RECHTS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);

      ARM_LINKS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);
      ARM_HAND_LINKS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);
      ARM_OBEN_LINKS_MR.material.SetTexture ("_Cube", ARM_RT_CUBE_Y);

    }
    // The counter keeps rising, so the capture does not repeat.
    ARM_RT_CUBE_CAM_TIME++;
    //****************************

    if (Time.timeScale > 0f) {

      //**********************************
      // Play Walk Sound and update player camera distance
      //**********************************   
      update_walking_on_water (play_cam_pos);
      // wd is the squared horizontal distance since the last footstep, and wsd adds 96 for each
      // elapsed second. A step sounds when the player has moved (wd above 0.1), is on the ground,
      // and wsd exceeds 64. Moving 8 units triggers a step at once, while small moves wait about
      // 0.67 s (64/96).
      float wd_x = LastWalkSound_Camera_Position.x - play_cam_pos.x;
      float wd_y = LastWalkSound_Camera_Position.y - play_cam_pos.z;
      float wd = wd_x*wd_x + wd_y*wd_y;
      float wsd = wd + (96f*(Time.time - LastWalkSound_Time));
      if (Previous_Camera_Position == play_cam_pos) {wd = 0f;}   // so that the sound does not permanetly play when using VR Mode
      if ((wd > 0.1f) && (wsd > 64f) && (sprung == 0)) {
        LastWalkSound_Camera_Position.x = play_cam_pos.x;
        LastWalkSound_Camera_Position.y = play_cam_pos.z;
         LastWalkSound_Time = Time.time;
        // Alternates two clips, using the water pair 8 and 9 instead of 4 and 5 on water.
        if (LastWalkSound_Num == 0) {
          LastWalkSound_Num = 1;
          if (walking_on_water) {Play_SpielerSound (8);}
          else {Play_SpielerSound (4);}
        }
        else {
          LastWalkSound_Num = 0;
          if (walking_on_water) {Play_SpielerSound (9);}
          else {Play_SpielerSound (5);}
        }
      }
      // Stored before this frame's move so the next frame can compare against it.
      Previous_Camera_Position = play_cam_pos;
      Previous_RIG_Position = MY_RIG.transform.position;




      //**********************************
      // Prepare OpenVR Controller 
      //**********************************
      if (contr_left) {
        // Saves last frame's button states before reading the new ones, so each _once flag marks
        // only the rising edge.
        contl_pos = controller_left.transform.position;
        contl_gripped_last = contl_gripped;
        contl_menuPressed_last = contl_menuPressed;
        contl_padPressed_last = contl_padPressed;
        contl_triggerPressed_last = contl_triggerPressed;
        contl_gripped = VR_contr_left.gripped;
        contl_triggerPressed = VR_contr_left.triggerPressed;
        contl_menuPressed = VR_contr_left.menuPressed;
        contl_padPressed = VR_contr_left.padPressed;
        contl_gripped_once = false;
        if ((contl_gripped == true) && (contl_gripped_last == false)) {
          contl_gripped_once = true;
        }
        contl_menuPressed_once = false;
        if ((contl_menuPressed == true) && (contl_menuPressed_last == false)) {
          contl_menuPressed_once = true;
        }
        contl_padPressed_once = false;
        if ((contl_padPressed == true) && (contl_padPressed_last == false)) {
          contl_padPressed_once = true;
        }
        contl_triggerPressed_once = false;
        if ((contl_triggerPressed == true) && (contl_triggerPressed_last == false)) {
          contl_triggerPressed_once = true;
        }
      }       

      if (contr_right) {
        contr_pos = controller_right.transform.position;
        contr_gripped_last = contr_gripped;
        contr_menuPressed_last = contr_menuPressed;
        contr_padPressed_last = contr_padPressed;
        contr_triggerPressed_last = contr_triggerPressed;
        contr_gripped = VR_contr_right.gripped;
        contr_triggerPressed = VR_contr_right.triggerPressed;
        contr_menuPressed = VR_contr_right.menuPressed;
        contr_padPressed = VR_contr_right.padPressed;
        contr_gripped_once = false;
        if ((contr_gripped == true) && (contr_gripped_last == false)) {
          contr_gripped_once = true;
        }
        contr_menuPressed_once = false;
        if ((contr_menuPressed == true) && (contr_menuPressed_last == false)) {
          contr_menuPressed_once = true;
        }
        contr_padPressed_once = false;
        if ((contr_padPressed == true) && (contr_padPressed_last == false)) {
          contr_padPressed_once = true;
        }
        contr_triggerPressed_once = false;
        if ((contr_triggerPressed == true) && (contr_triggerPressed_last == false)) {
          contr_triggerPressed_once = true;
        }
      }       


      // Input intents for this frame are gathered below; an evac init counts as a jump press.
      bool helm_toggle = false;
      bool hud_toggle = false;
      bool jump_once = false;
      bool jump_continuing = false;
      bool weapon_shot = false;
      if (GoingEvacInit) {jump_once = true;}


      //**********************************
      // Move Player
      //**********************************
      lrspeed=0;

      // Trigger hysteresis: below 0.3 the trigger counts as released and above 0.8 as pressed.
      // xbox_TriggerPressed_once is true only on the first frame above 0.8 after a release, and
      // values in between keep the previous state.
      if (Input.GetAxis("XboxLeftTrigger")<0.3f) {
        xbox_TriggerPressed_last = false;
      }
      xbox_TriggerPressed_once = false;
      if (Input.GetAxis("XboxLeftTrigger")>0.8f) {
        if (!xbox_TriggerPressed_last) {
          xbox_TriggerPressed_once = true;
        }
        xbox_TriggerPressed_last = true;
      }

      bool weaponselect = false;
      // A flick of the right pad above 0.8 sets weaponselect once, and it can fire again only
      // after pad_x drops below 0.2; weaponselect only feeds the map toggle below. The down flag
      // is tracked the same way with -0.8 and -0.2.
      if (contr_right) {
        if (VR_contr_right.pad_x>0.8f) {
          if (!touchpad_r_is_up_last) {
            weaponselect = true;
          }
          touchpad_r_is_up_last = true;
        }
        if (VR_contr_right.pad_x<0.2f) {
          touchpad_r_is_up_last = false;
        }
        if (VR_contr_right.pad_x < -0.8f) {
          touchpad_r_is_down_last = true;
        }
        if (VR_contr_right.pad_x>-0.2f) {
          touchpad_r_is_down_last = false;
        }
      }

      // The help toggle is true only on the frame the left menu button is pressed.
      if (contl_menuPressed_once) {HUDMapDisplay.toggle_help = true;}
      else {HUDMapDisplay.toggle_help = false;}
      if ((Input.GetKeyDown("m")) || (weaponselect) || (contr_padPressed_once) || ((xbox_contr) && (Input.GetKeyDown("joystick button 1")))) {
        hud_toggle = true;
      }
      if (contr_left) {if ( (Input.GetKeyDown("h")) || (contl_gripped_once) ) { helm_toggle = true; }}
      if (xbox_contr) {if ( (Input.GetKeyDown("h")) || (Input.GetKeyDown("joystick button 2")) ) { helm_toggle = true; }}
      // jump_once fires on a press edge. jump_continuing stays true while the button is held, and
      // the jumpjet code uses it for sustained thrust.
      if ((Input.GetKeyDown("space")) || (contl_triggerPressed_once) || ((xbox_contr) && (xbox_TriggerPressed_once))) {
        jump_once = true;
      }
      if ((Input.GetKey("space")) || (contl_triggerPressed) || ((xbox_contr) && (xbox_TriggerPressed_last))) {
        jump_continuing = true;
      }
      // Firing is level-triggered: a held mouse button, right controller trigger or gamepad right
      // trigger above 0.8 fires on every frame.
      if ((Input.GetMouseButton(0)) || (contr_triggerPressed) || ((xbox_contr) && (Input.GetAxis("XboxRightTrigger")>0.8f))) {
        weapon_shot = true;
      }



      // A switch is refused while another is running. The selection toggles between 0 and 1, and
      // the morph starts at the opposite end so the weapon mesh changes shape over the course of
      // the switch.
      if ((Input.GetKeyDown("1")) || (contr_menuPressed_once) || ((xbox_contr) && (Input.GetKeyDown("joystick button 5")))) {
        if (PlayerWeaponEnergyState < 2) {
          PlayerWeaponSelected ++;
          if (PlayerWeaponSelected == 2) {PlayerWeaponSelected = 0;}
          if (PlayerWeaponSelected == 1) {
            ARM_WEAPON_MODE = -1;
            ARM_WEAPON_FAC = 1.0f;
          }
          else {
            ARM_WEAPON_MODE = 1;
            ARM_WEAPON_FAC = 0.0f;            
          }
          // The switch lasts until the switch sound ends, or 2 seconds if no pool source was free.
          int quelle = Play_SpielerSound (7);
          if (quelle == -1) {PlayerWeaponSelectTime = Time.time + 2f;}
          else {PlayerWeaponSelectTime = SpielerSound_nexttime[quelle];}

          PlayerWeaponEnergyState = 2;  // 0 = Fully drained     1 = Ready to shoot    2 = Weapon Switch in Progress

          if (PlayerWeaponSelected == 0) {
            PlayerWeaponRangeInM = 70f;
            PlayerWeaponRange = PlayerWeaponRangeInM*PlayerWeaponRangeInM;
            PlayerWeaponDamage = 1f;
            PlayerWeaponFirerate = 0.65f*TN_Menu.PlayerWeaponEnergy_Mult;
            GO_SpielerSchuss_MR.material.mainTexture = laser_tex_rot; 
            SpielerSchussBrizzle_MR.material.mainTexture = SpielerSchussBrizzle_TEX_ROT; 
          }
          if (PlayerWeaponSelected == 1) {
            PlayerWeaponRangeInM = 140f;
            PlayerWeaponRange = PlayerWeaponRangeInM*PlayerWeaponRangeInM;
            PlayerWeaponDamage = 4f;
            PlayerWeaponFirerate = 1.5f*TN_Menu.PlayerWeaponEnergy_Mult;
            GO_SpielerSchuss_MR.material.mainTexture = laser_tex_blau; 
            SpielerSchussBrizzle_MR.material.mainTexture = SpielerSchussBrizzle_TEX_BLAU; 
          }

          // Uses the selected weapon's half of the HUD texture (U offset 0 or 0.5) and its upper
          // row while switching; the end of the switch shows the lower row.
          if (TN_Menu.Show_Weapon) {
            Vector2[] uvs_HUDWEAPON = new Vector2[4];            
            float uvXr = PlayerWeaponSelected*0.5f;
            uvs_HUDWEAPON[0] = new Vector2(uvXr+0.08f,0.95f);
            uvs_HUDWEAPON[1] = new Vector2(uvXr+0.42f,0.95f);
            uvs_HUDWEAPON[2] = new Vector2(uvXr+0.42f,0.58f);
            uvs_HUDWEAPON[3] = new Vector2(uvXr+0.08f,0.58f);
            HUDMapDisplay.HUDWEAPON_MESH.uv = uvs_HUDWEAPON;
          }
        }
      }

      // Target select is checked only when the right controller or gamepad flag is set, so the t
      // key does nothing otherwise.
      select_target_pressed = false;
      if (contr_right) {
        if ( (Input.GetKeyDown("t")) || (contr_gripped_once) ) {
          select_target_pressed = true;
        }
      }
      if (xbox_contr) {
        if ( (Input.GetKeyDown("t")) || (Input.GetKeyDown(KeyCode.Mouse1)) || (Input.GetKeyDown("joystick button 0")) ) {
          select_target_pressed = true;
        }
      }
      // Each toggle flips once per frame on which it is set.
      if (hud_toggle == true) {
        if (HUDMapDisplay.MAP_is_visible == true) {HUDMapDisplay.MAP_is_visible = false;} else {HUDMapDisplay.MAP_is_visible=true;}
      }
      if (helm_toggle == true) {
        if (HUDMapDisplay.Helm_is_visible == true) {HUDMapDisplay.Helm_is_visible = false;} else {HUDMapDisplay.Helm_is_visible=true;}
      }


      // In VR the headset turns the view, so only sideways input is read here.
      if (TN_Menu.VR_Mode) {
        lrspeed += Input.GetAxis("Horizontal");
      }
      else {      
        // flat mouse & keyboard
        current_head_rotation += Input.GetAxis("Mouse X")*8f*turn_speed*Time.deltaTime;
        // Mouse and right-stick input is scaled by 8, turn_speed and deltaTime. Yaw wraps into
        // 0..360 and pitch stops at ±88 degrees, short of straight up or down.
        current_head_neigung -= Input.GetAxis("Mouse Y")*8f*turn_speed*Time.deltaTime;
        current_head_rotation += Input.GetAxis("XboxRightStickX")*8f*turn_speed*Time.deltaTime;
        current_head_neigung += Input.GetAxis("XboxRightStickY")*8f*turn_speed*Time.deltaTime;
        lrspeed += Input.GetAxis("Horizontal");
        if (current_head_rotation > 360f) {current_head_rotation -= 360f;}
        if (current_head_rotation < 0f) {current_head_rotation += 360f;}
        if (current_head_neigung < -88f) {current_head_neigung = -88f;}
        if (current_head_neigung > 88f) {current_head_neigung = 88f;}
        Camera.main.transform.rotation=Quaternion.Euler (current_head_neigung,current_head_rotation,0f);
      }
      // Forward input is read every frame, but in the air movement uses the takeoff values
      // instead.
      runspeed = Input.GetAxis("Vertical");
    
      float move_x = 0f;
      float move_y = 0f;
      float move_z = 0f;
      // On the ground, movement follows the live view and input. In the air it replays the takeoff
      // direction and speeds, with no steering.
      if (sprung == 0) {
        // Limits the combined input to length 1 while keeping its ratio: run 1 and sideways 1
        // become about 0.707 each. The branch only runs when both axes are non-zero, since a
        // single axis cannot exceed 1.
        if (TN_Menu.FixDiagMovement) {
          if ( (runspeed*runspeed+lrspeed*lrspeed) > 1.0f ) { 
            float quotient;
            float abs_run = Mathf.Abs(runspeed);
            float abs_lr = Mathf.Abs(lrspeed);
            quotient = abs_run / abs_lr;
            float neuer_lr = Mathf.Sqrt (1.0f/(1.0f+(quotient*quotient)));
            float neuer_run = quotient*neuer_lr;
            if (runspeed < 0) {runspeed=-neuer_run;} else {runspeed=neuer_run;}
            if (lrspeed < 0) {lrspeed=-neuer_lr;} else {lrspeed=neuer_lr;}
          }
        }
        // Applies slope scaling to each axis separately, so climbing slows and descending speeds
        // up independently in forward and sideways directions.
        runspeed = calc_bodenkoeffizient (play_cam_pos, cam_forward, runspeed, true);
        lrspeed  = calc_bodenkoeffizient (play_cam_pos, cam_right, lrspeed, false);

        move_x = move_x + ((cam_forward.x)*runspeed*speed*Time.deltaTime);
        move_z = move_z + ((cam_forward.z)*runspeed*speed*Time.deltaTime);
        move_x = move_x + ((cam_right.x)*lrspeed*speed*Time.deltaTime);
        move_z = move_z + ((cam_right.z)*lrspeed*speed*Time.deltaTime);
      }
      else {
        move_x = move_x + ((blickrichtung_old.x)*runspeed_old*speed*Time.deltaTime);
        move_z = move_z + ((blickrichtung_old.z)*runspeed_old*speed*Time.deltaTime);
        move_x = move_x + ((blickrichtung_rechts_old.x)*lrspeed_old*speed*Time.deltaTime);
        move_z = move_z + ((blickrichtung_rechts_old.z)*lrspeed_old*speed*Time.deltaTime);
      }
      // Trial position from the camera's horizontal position, used only for collision lookups; the
      // final move is applied to the rig position below.
      new_rigpos.x = play_cam_pos.x + move_x;
      new_rigpos.y = MY_RIG.transform.position.y - hi_add_devel;
      new_rigpos.z = play_cam_pos.z + move_z;

      // Grid cell of the trial position at 6 units per cell, clamped to 257..767. This keeps
      // xx-256 and zz-256 within 1..511 for the 512-wide maps.
      z= new_rigpos.z/6f;
      x= new_rigpos.x/6f;
      zz = (int)z;
      xx = (int)x;
      if (zz < 257) {zz=257;}
      if (zz > 767) {zz=767;}
      if (xx < 257) {xx=257;}
      if (xx > 767) {xx=767;}

      /***********************************
      *
      *  Collision detection with other Objects aka. Rocks
      * 
      ************************************/
      if (sprung == 0) {
        // Rock check while on the ground, over the 3×3 cells around the player. A tile id below
        // 255 marks a rock whose horizontal radius is tile_map_size.x, and cells clamped to the
        // edge skip the test.
        if ( (zz > 257) && (zz < 767) && (xx > 257) && (xx < 767) ) {
          for (ij=-1;ij<2;ij++) {
            for (i=-1;i<2;i++) {
              xxx = xx + i - 256; zzz = zz + ij - 256;
              cell_index = zzz+(xxx*512);
              tile_tex = RES.tile_map_tex [  cell_index ];
              if (tile_tex < 255) {
                float dx = RES.tile_map_pos [  cell_index  ].x - new_rigpos.x;
                float dz = RES.tile_map_pos [  cell_index  ].z - new_rigpos.z;
                float dd = dx*dx + dz*dz;
                float collider = RES.tile_map_size [cell_index].x*RES.tile_map_size [cell_index].x;
                // A hit cancels the move and bounces the player into the air from the current
                // height, with upward speed 1/Gravity and a reverse drift at 42% of the input:
                // runspeed 1 gives runspeed_old -0.42.
                if (dd < collider) {
                  move_x = 0f;
                  move_y = 0f;
                  move_z = 0f;
                  hioffset = 0.5f; 
                  hispeed = 1f*(1f/RES.Gravity); 
                  blickrichtung_old = cam_forward;
                  runspeed_old = -0.42f*runspeed;
                  blickrichtung_rechts_old = cam_right;
                  lrspeed_old = -0.42f*lrspeed;
                  hi_old = new_rigpos.y;
                  sprung = 1; 
                }
              }
            }
          }
        }
      }

      //*****************
      // Sprites
      //*****************
      cell_index = xx-256 + ((zz-256)*512);

      // Objects come from two grid maps, where a cell's entry indexes an axis-aligned box and 255
      // means none. Inside the box's footprint, heights from 1.5 below its floor up to 0.3 under
      // its top block the move. The blocked player bounces if on the ground or lands on top if
      // airborne. Heights up to 0.5 above the top stand on the box.
      int index_sprite = -1;
      int index_enemy = Enemies.OBJ_POS_MAP[cell_index];

      if (index_enemy < 255) {
        if ((Enemies.MISS_OBJ_AABB_min[index_enemy].x <= new_rigpos.x) && (new_rigpos.x <= Enemies.MISS_OBJ_AABB_max[index_enemy].x) && (Enemies.MISS_OBJ_AABB_min[index_enemy].z <= new_rigpos.z) && (new_rigpos.z <= Enemies.MISS_OBJ_AABB_max[index_enemy].z) ) {
          if ((Enemies.MISS_OBJ_AABB_min[index_enemy].y - 1.5f) < new_rigpos.y) {
            if (new_rigpos.y <= (Enemies.MISS_OBJ_AABB_max[index_enemy].y-0.3f)) {
              move_x = 0f;
              move_y = 0f;
              move_z = 0f;
              if (sprung == 0) {
                hioffset = 0.5f; 
                hispeed = 1f*(1f/RES.Gravity); 
                blickrichtung_old = cam_forward;
                runspeed_old = -0.42f*runspeed;
                blickrichtung_rechts_old = cam_right;
                lrspeed_old = -0.42f*lrspeed;
                hi_old = new_rigpos.y;
                sprung = 1; 
              }
              else {
                index_sprite = index_enemy;
                hioffset = 0f; 
                sprung = 0;
              }
            }
            else {
              if (new_rigpos.y <= (Enemies.MISS_OBJ_AABB_max[index_enemy].y+0.5f)) {
                index_sprite = index_enemy;
              }
            }
          }
        }
        // The second map is tested the same way, and a match here replaces index_sprite.
        index_enemy = Enemies.OBJ_POS_MAK[cell_index];
        if (index_enemy < 255) {
          if ((Enemies.MISS_OBJ_AABB_min[index_enemy].x <= new_rigpos.x) && (new_rigpos.x <= Enemies.MISS_OBJ_AABB_max[index_enemy].x) && (Enemies.MISS_OBJ_AABB_min[index_enemy].z <= new_rigpos.z) && (new_rigpos.z <= Enemies.MISS_OBJ_AABB_max[index_enemy].z) ) {
            if ((Enemies.MISS_OBJ_AABB_min[index_enemy].y - 1.5f) < new_rigpos.y) {
              if (new_rigpos.y <= (Enemies.MISS_OBJ_AABB_max[index_enemy].y-0.3f)) {
                move_x = 0f;
                move_y = 0f;
                move_z = 0f;
                if (sprung == 0) {
                  hioffset = 0.5f; 
                  hispeed = 1f*(1f/RES.Gravity); 
                  blickrichtung_old = cam_forward;
                  runspeed_old = -0.42f*runspeed;
                  blickrichtung_rechts_old = cam_right;
                  lrspeed_old = -0.42f*lrspeed;
                  hi_old = new_rigpos.y;
                  sprung = 1; 
                }
                else {
                  index_sprite = index_enemy;
                  hioffset = 0f; 
                  sprung = 0;
                }
              }
              else {
                if (new_rigpos.y <= (Enemies.MISS_OBJ_AABB_max[index_enemy].y+0.5f)) {
                  index_sprite = index_enemy;
                }
              }
            }
          }
        }
      }
      // Applies the move to the rig's own position, then clamps x and z to 1536..4608, which is
      // grid cells 256 to 768 at 6 units per cell.
      new_rigpos = play_rig_pos + new Vector3(move_x, move_y, move_z);        

      if (new_rigpos.x < 1536f) {new_rigpos.x = 1536f;}
      if (new_rigpos.x > 4608f) {new_rigpos.x = 4608f;}
      if (new_rigpos.z < 1536f) {new_rigpos.z = 1536f;}
      if (new_rigpos.z > 4608f) {new_rigpos.z = 4608f;}

      float new_ground = 0f;

      // The ground height is the terrain, or the top of the box being stood on.
      if (index_sprite == -1) {new_ground = PrepareTerrain.READ_HIGH (new_rigpos.x, new_rigpos.z);}
      else {new_ground = Enemies.MISS_OBJ_AABB_max[index_sprite].y;}


      // Old jump: each press while sprung is below 3 launches or boosts, and sprung counts presses
      // so at most three happen before landing. Unlimited fuel keeps sprung at 1 instead.
      if (TN_Menu.OLD_JUMP_CODE) {
        //**************************************
        // sudden up jump    
        //**************************************
        if ( (jump_once == true) && (sprung < 3) ) {
          Play_SpielerSound (0);
          if (GoingEvac) {
            hioffset = 0.5f; 
            hispeed = 8f*(1f/RES.Gravity); 
            blickrichtung_old = cam_forward;
            runspeed_old = runspeed;
            blickrichtung_rechts_old = cam_right;
            lrspeed_old = lrspeed;
            hi_old = new_ground;
          }
          else {
            // From the ground the launch is 2/Gravity with 1.5 times the forward carry; in the air
            // a press resets upward speed to 1/Gravity.
            if (sprung == 0) {
              hioffset = 0.5f; 
              hispeed = 2f*(1f/RES.Gravity); 
              blickrichtung_old = cam_forward;
              runspeed_old = 1.5f*runspeed;
              blickrichtung_rechts_old = cam_right;
              lrspeed_old = lrspeed;
              hi_old = new_ground;        
            }
            else {
              hispeed = 1f*(1f/RES.Gravity);
            }
          }
          if (TN_Menu.Unlimited_Jumpjetfuel) {
            sprung = 1;
          }
          else {
            sprung ++;
          }
        }
      }
      else {
        //**************************************
        // new jumpjet system    
        //**************************************
        if ( ((jump_once == true) || (jump_continuing == true)) && (sprung < 3) ) {
          // Effects and the jump sound start on a press or an evac init, not while the button is
          // merely held.
          if ((jump_once == true) || (GoingEvacInit)) {
            Play_SpielerSound (0);
            Play_JumpJetSmoke = 3.5f;
            GO_JumpJets.SetActive(true);
            PS_JumpJets.Play();
          }
          // Evac init launches with upward speed 1000 and clears the request, so it happens only
          // once.
          if (GoingEvac) {
            if (GoingEvacInit) {
              hioffset = hioffset + 0.5f;
              GoingEvacInit = false;
              hispeed = 1000f;             
              blickrichtung_old = cam_forward;
              runspeed_old = runspeed;
              blickrichtung_rechts_old = cam_right;
              lrspeed_old = lrspeed;
              hi_old = new_ground;
            }
          }
          else {
            // A ground takeoff needs a fresh press and 10 energy and gives upward speed 50.
            // Otherwise, each frame with the button held adds 20 upward speed for 4 energy. With
            // too little energy the speed stays unchanged.
            if ((sprung == 0) & (jump_once == true)) {
              if (PlayerWeaponEnergy >= 10f) {
                hioffset = 0.5f; 
                hispeed = 50f; 
                blickrichtung_old = cam_forward;
                runspeed_old = runspeed;
                blickrichtung_rechts_old = cam_right;
                lrspeed_old = lrspeed;
                hi_old = new_ground;
                PlayerWeaponEnergy -= 10f;
              }
            }
            else {
              if (PlayerWeaponEnergy >= 4f) {
                hispeed = hispeed + 20f;
                PlayerWeaponEnergy -= 4f;
              }
            }
          }
          // Only a paid take-off (or a flight under way) marks the player as airborne.
          if (hioffset > 0f) {sprung = 1;}
        }
      }

      float neuer_y_offset;

      // Airborne height is measured from the takeoff ground, and grounded height from the current
      // ground.
      if (sprung > 0) {neuer_y_offset = hi_old + hioffset;}
      else {neuer_y_offset = new_ground + hioffset;}


      //**************************************
      // Schweben
      //**************************************
      if (sprung > 0) {
        // The player lands when the ground reaches the flight height: flight state clears, the
        // height snaps to the ground, and a landing sound plays.
        if ( new_ground >= neuer_y_offset ) {
          hioffset = 0f;
          hispeed = 0f;
          sprung = 0;
          neuer_y_offset = new_ground;  
          if (walking_on_water) {Play_SpielerSound (11);}
          else {Play_SpielerSound (10);}                 
        }
        else {
          // Old code: speed falls by deltaTime per frame and is added to the height unscaled.
          // Jumpjet: hioffset grows by 12.5·hispeed·dt² and gravity removes 250·Gravity·dt, except
          // during evac. At dt 0.02 and hispeed 50 the rise is 0.25 per frame; with Gravity 1 the
          // speed drops by 5 per frame.
          if (TN_Menu.OLD_JUMP_CODE) {
            hispeed = hispeed + (-1f*Time.deltaTime);
            hioffset = hioffset + hispeed;                     
          }
          else {
            hioffset = hioffset + (12.5f* hispeed * Time.deltaTime * Time.deltaTime);
            if (GoingEvac == false) {
              hispeed = hispeed +(-250f*RES.Gravity * Time.deltaTime);
            }
          }
        }
      }

      // Publishes the expected rise for the next frame with the same formula, or zero on the
      // ground.
      if (sprung == 0) {
        precalc_jump = 0f;
      }
      else {
        precalc_jump = 12.5f* hispeed * Time.deltaTime * Time.deltaTime;
      }

      // The camera sits hi_add_devel above the ground height, capped at 2 above the sky height.
      new_rigpos.y = neuer_y_offset + hi_add_devel;
      float dicker_him = PrepareSky.sky_heigth + 2f;
      if (new_rigpos.y > dicker_him) {new_rigpos.y = dicker_him;}
      MY_RIG.transform.position = new_rigpos;

      // The camera pose is read again after the rig move, so arm posing and aiming use this
      // frame's view.
      play_cam_pos = Camera.main.transform.position;
      play_cam_dir = Camera.main.transform.TransformDirection(Vector3.forward);
      cam_forward = new Vector3(play_cam_dir.x, 0f, play_cam_dir.z).normalized;   
      cam_right.x = cam_forward.z;
      cam_right.y = 0f;
      cam_right.z =- cam_forward.x;
      // In VR this offset point becomes the shot origin when the right arm is not drawn; the
      // right-arm branch replaces it.
      if (TN_Menu.VR_Mode) {
        new_rigpos = play_cam_pos + 0.17f*cam_right;
        new_rigpos.y -= 0.29f;

      }

      //**************************************
      // Update JumpJet Effects
      //**************************************   
      if (Play_JumpJetSmoke > 0f) {
        // Smoke follows 1 behind and 0.5 below the camera for 3.5 s. Emission stops after 0.9 s
        // (once the timer is below 2.6), and the object hides once the timer goes negative.
        Play_JumpJetSmoke -= Time.deltaTime;
        GO_JumpJets.transform.position = Camera.main.transform.position - 1f*Camera.main.transform.forward - 0.5f*Camera.main.transform.up;
      }
      if (Play_JumpJetSmoke < 2.6f) {
        PS_JumpJets.Stop();
      }
      if (Play_JumpJetSmoke < 0f) {
        GO_JumpJets.SetActive(false);
      }

      // The right arm is drawn in arm modes 0 and 1, or in modes 2 and 3 when a right controller
      // is present.
      float arm_flat_rotation = 0f;
      if  ( (TN_Menu.VR_ARM_Mode == 0) || (TN_Menu.VR_ARM_Mode == 1) || (  ((TN_Menu.VR_ARM_Mode == 2)||(TN_Menu.VR_ARM_Mode == 3)) && (contr_right) ) ) {

        GO_arm_rechts.SetActive(true);
        GO_arm_oben_rechts.SetActive(true);
        GO_arm_hand_rechts.SetActive(true);
        GO_arm_weapon_rechts.SetActive(true);

        // The hand copies the controller's or camera's rotation, and expos is the point 30 units
        // ahead, raised by CONTROLLER_ANGLE for a controller.
        if (contr_right) {       
          GO_arm_hand_rechts.transform.forward = controller_right.transform.forward;
          GO_arm_hand_rechts.transform.rotation = controller_right.transform.rotation;
          expos = controller_right.transform.position + 30f*controller_right.transform.forward;
          expos.y = expos.y + TN_Menu.CONTROLLER_ANGLE;
        }
        else {
          GO_arm_hand_rechts.transform.forward = Camera.main.transform.forward;
          GO_arm_hand_rechts.transform.rotation = Camera.main.transform.rotation;
          expos = (Camera.main.transform.position) + 30f*Camera.main.transform.forward;
        }

        if (contr_right) {
            arm_flat_rotation = 0f;
            
            // Keeps the controller aim within 40 degrees of the view horizontally. The dot product
            // of the two flat directions is the cosine of the angle between them, and the sign of
            // their 2D cross product gives the side. Beyond 40°, the view direction rotated 40° to
            // that side replaces the aim's flat part, so an aim 90° off is pulled back to 40° on
            // the same side.
            Vector3 ROT_COR_p1 = (expos - play_cam_pos).normalized;
            Vector2 ROT_Vector2_cam_front = new Vector2(cam_forward.x,cam_forward.z);
            Vector2 ROT_Vector2_cam_aim = new Vector2( ROT_COR_p1.x , ROT_COR_p1.z);
            ROT_Vector2_cam_aim.Normalize ();
            float the_cos_angle = (ROT_Vector2_cam_front.x*ROT_Vector2_cam_aim.x) + (ROT_Vector2_cam_front.y*ROT_Vector2_cam_aim.y);
            arm_flat_rotation = (ROT_Vector2_cam_front.x*ROT_Vector2_cam_aim.y) - (ROT_Vector2_cam_front.y*ROT_Vector2_cam_aim.x);

            if (the_cos_angle < cos_plus_max_alpha) {
              float mys_cos = cos_plus_max_alpha;
              float mys_sin = sin_plus_max_alpha;
              if (arm_flat_rotation > 0f) {
                mys_cos = cos_plus_max_alpha;
                mys_sin = sin_plus_max_alpha;
              }
              else {
                mys_cos = cos_minus_max_alpha;
                mys_sin = sin_minus_max_alpha;
              }

              ROT_Vector2_cam_aim.x = (ROT_Vector2_cam_front.x*mys_cos) - (ROT_Vector2_cam_front.y*mys_sin);
              ROT_Vector2_cam_aim.y = (ROT_Vector2_cam_front.x*mys_sin) + (ROT_Vector2_cam_front.y*mys_cos);

              float r1 = Mathf.Sqrt((ROT_Vector2_cam_aim.x*ROT_Vector2_cam_aim.x)+(ROT_Vector2_cam_aim.y*ROT_Vector2_cam_aim.y));
              float r2 = Mathf.Sqrt((ROT_COR_p1.x*ROT_COR_p1.x)+(ROT_COR_p1.z*ROT_COR_p1.z));

              ROT_COR_p1.x = ROT_Vector2_cam_aim.x;
              ROT_COR_p1.z = ROT_Vector2_cam_aim.y;
              // r1 is 1 after the rotation, so the height becomes y/r2, which preserves the aim's
              // rise per unit of horizontal length.
              ROT_COR_p1.y = (ROT_COR_p1.y/r2)*r1;
              ROT_COR_p1.Normalize();

              expos = play_cam_pos + (30f*ROT_COR_p1);

            }
          }
        
        // Crosshair placed 8 units along the aim and hidden while the map or a help screen above 1
        // is showing.
        Vector3 controller_arm_right_aim = (expos - play_cam_pos).normalized;
        Vector3 schussposr = play_cam_pos + (8f*controller_arm_right_aim);
        if ( HUDMapDisplay.MAP_is_visible  || (HUDMapDisplay.PLAY_HELP_SCREEN_aktiv > 1) ) {
          HUDMapDisplay.HUDTARGETCROSS.SetActive(false);
        }
        else {
          HUDMapDisplay.HUDTARGETCROSS.transform.position = schussposr;
          HUDMapDisplay.HUDTARGETCROSS.transform.forward = play_cam_dir;
          HUDMapDisplay.HUDTARGETCROSS.SetActive(true);
        }
        // Shoulder point 0.15 right of, 0.05 behind and 0.15 below the camera.
        new_rigpos = (Camera.main.transform.position) + (0.15f*cam_right) + (-0.05f*cam_forward);
        new_rigpos.y = new_rigpos.y - 0.15f;	
        float desired_z;
        y=0f;
        // The elbow's height offset is a third of the controller's height above the shoulder, or
        // -0.1 without a controller.
        if (contr_right) {
          y = controller_right.transform.position.y - new_rigpos.y;
          y = y/3.0f;                  
        }
        else {
          y = -0.1f;
        }
        float ram_armlaenge = 0.1f;
        desired_z=y;
        float cos_winkel_y = 0f;
        // With cos_winkel_y at 0 the elbow sits 0.1 forward, and its sideways distance is
        // sqrt(0.09 - z² - 0.01), which keeps it 0.3 from the shoulder; z = -0.1 gives about
        // 0.265. For |z| above about 0.283 there is no solution, so the last solved offsets are
        // reused with 0.5 added to the height.
        float desired_x = ram_armlaenge*(1f -cos_winkel_y);
        float sin_quadrat = ((0.3f*0.3f) -(desired_z*desired_z)) -(desired_x*desired_x);
        Vector3 ellbogen;
        if (sin_quadrat >= 0f) {
          float desired_y = Mathf.Sqrt( sin_quadrat );
          ellbogen = new_rigpos + (desired_y*cam_right) + (desired_x*cam_forward);
          Ellbogen_rechts_last.x = desired_y;
          Ellbogen_rechts_last.y = desired_z;
          Ellbogen_rechts_last.z = desired_x;
        }
        else {
          float desired_y = Ellbogen_rechts_last.x;
          desired_z = Ellbogen_rechts_last.y + 0.5f;
          desired_x = Ellbogen_rechts_last.z;
          ellbogen = new_rigpos + (desired_y*cam_right) + (desired_x*cam_forward);
        }
        ellbogen.y = ellbogen.y + desired_z;
        // The forearm points from the elbow to the aim point. Arm, weapon, overlay and hand sit
        // 0.45 along it, and new_rigpos becomes that point as the shot origin.
        Vector3 RechterArmOben = (new_rigpos - ellbogen).normalized;
        Vector3 RechterArmUnten = (expos - ellbogen).normalized;
        Vector3 RechterArmUnten5 = ellbogen + (0.45f*RechterArmUnten);

        GO_arm_rechts.transform.position = RechterArmUnten5;
        GO_arm_rechts.transform.forward = RechterArmUnten; 
        GO_arm_rechts_laser.transform.position = RechterArmUnten5;
        GO_arm_rechts_laser.transform.forward = RechterArmUnten;        
        GO_arm_weapon_rechts.transform.position = RechterArmUnten5;
        GO_arm_weapon_rechts.transform.forward = RechterArmUnten;        
        GO_arm_oben_rechts.transform.position = ellbogen;
        GO_arm_oben_rechts.transform.forward = -RechterArmOben; 
        GO_arm_hand_rechts.transform.position = RechterArmUnten5;

        new_rigpos = RechterArmUnten5;
        GO_arm_dummy.SetActive(false);
      }
      else {
        // Without a drawn right arm only the aim and crosshair are updated, and the crosshair is
        // nudged 0.08 to the right.
        if (contr_right) {       
          expos = controller_right.transform.position + 30f*controller_right.transform.forward;
          expos.y = expos.y + TN_Menu.CONTROLLER_ANGLE;
        }
        else {
          expos = (Camera.main.transform.position) + 30f*Camera.main.transform.forward;
        }
        Vector3 controller_arm_right_aim = (expos - play_cam_pos).normalized;
        Vector3 schussposr = play_cam_pos + (8f*controller_arm_right_aim)+(0.08f*cam_right);
        if (  HUDMapDisplay.MAP_is_visible  || (HUDMapDisplay.PLAY_HELP_SCREEN_aktiv > 1) ) {
          HUDMapDisplay.HUDTARGETCROSS.SetActive(false);
        }
        else {
          HUDMapDisplay.HUDTARGETCROSS.transform.position = schussposr;
          HUDMapDisplay.HUDTARGETCROSS.transform.forward = play_cam_dir;
          HUDMapDisplay.HUDTARGETCROSS.SetActive(true);
        }
      }

      float linkes_flat=0f;
      // The left arm is drawn in mode 0, or in mode 2 with a left controller, and mirrors the
      // right arm's solve to the left side.
      if  ( (TN_Menu.VR_ARM_Mode == 0) || ( (TN_Menu.VR_ARM_Mode == 2)&&(contr_left) ) ) {

        GO_arm_links.SetActive(true);
        GO_arm_oben_links.SetActive(true);
        GO_arm_hand_links.SetActive(true);

        if (contr_left) {       // linken Controller verwenden
        GO_arm_hand_links.transform.forward = controller_left.transform.forward;
        GO_arm_hand_links.transform.rotation = controller_left.transform.rotation;
        expos = controller_left.transform.position + 30f*controller_left.transform.forward;
        expos.y = expos.y + TN_Menu.CONTROLLER_ANGLE;
        // Raising the left controller above 0.1 below eye level points the forearm at a spot 0.2
        // ahead and 1 up instead of along the controller.
        if ( (Camera.main.transform.position.y-0.1f) < controller_left.transform.position.y ) {
          expos = (Camera.main.transform.position) + 0.2f*Camera.main.transform.forward;
          expos.y = expos.y + 1f;
        }
        }
        else {
        GO_arm_hand_links.transform.forward = Camera.main.transform.forward;
        GO_arm_hand_links.transform.rotation = Camera.main.transform.rotation;
        // Without a controller the left forearm aims 30 units ahead and 12 down.
        expos = (Camera.main.transform.position) + 30f*Camera.main.transform.forward;
        expos.y = expos.y - 12f;
        }

        linkes_flat = 0f;
        // Applies the same 40-degree horizontal clamp as the right arm.
        if (contr_left) {       // linken Controller verwenden

            Vector3 ROT_COR_p1 = (expos - play_cam_pos).normalized;
            Vector2 ROT_Vector2_cam_front = new Vector2(cam_forward.x,cam_forward.z);
            Vector2 ROT_Vector2_cam_aim = new Vector2( ROT_COR_p1.x , ROT_COR_p1.z);
            ROT_Vector2_cam_aim.Normalize ();
            float the_cos_angle = (ROT_Vector2_cam_front.x*ROT_Vector2_cam_aim.x) + (ROT_Vector2_cam_front.y*ROT_Vector2_cam_aim.y);
            linkes_flat = (ROT_Vector2_cam_front.x*ROT_Vector2_cam_aim.y) - (ROT_Vector2_cam_front.y*ROT_Vector2_cam_aim.x);


            if (the_cos_angle < cos_plus_max_alpha) {
              float mys_cos = cos_plus_max_alpha;
              float mys_sin = sin_plus_max_alpha;
              if (linkes_flat > 0f) {
                mys_cos = cos_plus_max_alpha;
                mys_sin = sin_plus_max_alpha;
              }
              else {
                mys_cos = cos_minus_max_alpha;
                mys_sin = sin_minus_max_alpha;
              }

              ROT_Vector2_cam_aim.x = (ROT_Vector2_cam_front.x*mys_cos) - (ROT_Vector2_cam_front.y*mys_sin);
              ROT_Vector2_cam_aim.y = (ROT_Vector2_cam_front.x*mys_sin) + (ROT_Vector2_cam_front.y*mys_cos);

              float r1 = Mathf.Sqrt((ROT_Vector2_cam_aim.x*ROT_Vector2_cam_aim.x)+(ROT_Vector2_cam_aim.y*ROT_Vector2_cam_aim.y));
              float r2 = Mathf.Sqrt((ROT_COR_p1.x*ROT_COR_p1.x)+(ROT_COR_p1.z*ROT_COR_p1.z));

              ROT_COR_p1.x = ROT_Vector2_cam_aim.x;
              ROT_COR_p1.z = ROT_Vector2_cam_aim.y;
              ROT_COR_p1.y = (ROT_COR_p1.y/r2)*r1;
              ROT_COR_p1.Normalize();

              expos = play_cam_pos + (30f*ROT_COR_p1);           

            }
        }

        Vector3 schulter = (Camera.main.transform.position) - (0.15f*cam_right) + (-0.05f*cam_forward);
        schulter.y = schulter.y - 0.15f;	
        float desired_z;
        y = 0f;
        if (contr_left) {       // linken Controller verwenden
          y = controller_left.transform.position.y - schulter.y;
          y = y/3.0f;                  
        }
        else {
          y = -0.1f;
        }
        float ram_armlaenge = 0.1f;
        desired_z=y;
        float cos_winkel_y = 0;
        float desired_x = ram_armlaenge*(1f -cos_winkel_y);
        float sin_quadrat = ((0.3f*0.3f) -(desired_z*desired_z)) -(desired_x*desired_x);
        Vector3 ellbogen;
        if (sin_quadrat >= 0f) {
          float desired_y = Mathf.Sqrt( sin_quadrat );
          ellbogen = schulter - (desired_y*cam_right) + (desired_x*cam_forward);
          Ellbogen_links_last.x = desired_y;
          Ellbogen_links_last.y = desired_z;
          Ellbogen_links_last.z = desired_x;
        }
        else {
          float desired_y = Ellbogen_links_last.x;
          desired_z = Ellbogen_links_last.y + 0.5f;
          desired_x = Ellbogen_links_last.z;
          ellbogen = schulter - (desired_y*cam_right) + (desired_x*cam_forward);
        }

        ellbogen.y = ellbogen.y + desired_z;
        Vector3 LinkerArmOben = (schulter - ellbogen).normalized;
        Vector3 LinkerArmUnten = (expos - ellbogen).normalized;
        Vector3 LinkerArmUnten5 = ellbogen + (0.45f*LinkerArmUnten);

        GO_arm_links.transform.position = LinkerArmUnten5;
        GO_arm_links.transform.forward = LinkerArmUnten;
        GO_arm_oben_links.transform.position = ellbogen;
        GO_arm_oben_links.transform.forward = -LinkerArmOben;
        GO_arm_hand_links.transform.position = LinkerArmUnten5;
      }

      // Energieanteil E-Psy 
      PlayerWeaponEnergy=PlayerWeaponEnergy+PlayerWeaponEnergyReGen;
      // Energy regenerates by 0.5 per frame up to 100, before any firing cost.
      if (PlayerWeaponEnergy>100f) {PlayerWeaponEnergy=100f;}

      // check switch to low energy while shooting   1-> 0
      if (PlayerWeaponEnergyState == 0) {
        // A drained weapon becomes ready again only above 25, so from empty it stays off for at
        // least 50 frames of regeneration.
        if (PlayerWeaponEnergy > 25f) {PlayerWeaponEnergyState = 1;}
      }      
      // check switching time is perioed over
      if (PlayerWeaponEnergyState == 2) {
        // Once the switch time has passed, the state becomes ready or drained using the same 25
        // threshold, and the HUD shows the lower row for the new weapon.
        if (PlayerWeaponSelectTime < Time.time) {
          if (PlayerWeaponEnergy > 25f) {PlayerWeaponEnergyState = 1;}
          else {PlayerWeaponEnergyState = 0;}
          if (TN_Menu.Show_Weapon) {
            Vector2[] uvs_HUDWEAPON = new Vector2[4];            
            float uvXr = PlayerWeaponSelected*0.5f;
            uvs_HUDWEAPON[0] = new Vector2(uvXr+0.08f,0.45f);
            uvs_HUDWEAPON[1] = new Vector2(uvXr+0.42f,0.45f);
            uvs_HUDWEAPON[2] = new Vector2(uvXr+0.42f,0.08f);
            uvs_HUDWEAPON[3] = new Vector2(uvXr+0.08f,0.08f);
            HUDMapDisplay.HUDWEAPON_MESH.uv = uvs_HUDWEAPON;
          }
        }
      }
      if (PlayerWeaponEnergyState == 2) {
        // The morph steps by 0.02 per frame, so a full change takes 50 frames of switching.
        if ( (ARM_WEAPON_MODE == 1) && (ARM_WEAPON_FAC < 1.0f) ) {ARM_WEAPON_FAC += 0.02f;}
        if ( (ARM_WEAPON_MODE == -1) && (ARM_WEAPON_FAC > 0.0f) ) {ARM_WEAPON_FAC -= 0.02f;}
        if (ARM_WEAPON_FAC < 0.0f) {ARM_WEAPON_FAC = 0.0f;}
        if (ARM_WEAPON_FAC > 1.0f) {ARM_WEAPON_FAC = 1.0f;}
        float ARM_WEAPON_FAC_1 = ARM_WEAPON_FAC;
        float ARM_WEAPON_FAC_2 = 1.0f - ARM_WEAPON_FAC;
        // Each vertex is ARM_WEAPON_FAC times its A position plus the remainder times its B
        // position; FAC 0.25 gives a quarter A and three quarters B.
        for (j=0; j<ARM_WEAPON_RECHTS_VX_NUM; j++) {
          Vector3 vx_a = ARM_WEAPON_RECHTS_VX_A [j];
          Vector3 vx_b = ARM_WEAPON_RECHTS_VX_B [j];
          ARM_WEAPON_RECHTS_VX_C [j] = (ARM_WEAPON_FAC_1*vx_a) + (ARM_WEAPON_FAC_2*vx_b);
        }
        ARM_WEAPON_RECHTS_MF.mesh.vertices = ARM_WEAPON_RECHTS_VX_C;
      }

      // Schuss....
      if ( (weapon_shot == true) && (PlayerWeaponEnergyState == 1) ) {
        // Firing cost per frame comes after regeneration. With multiplier 1, weapon 0 loses a net
        // 0.15 per frame and weapon 1 a net 1.0, emptying from 100 in about 100 frames. Dropping
        // below 0 marks the weapon drained.
        PlayerWeaponEnergy=PlayerWeaponEnergy-PlayerWeaponFirerate;
        if (PlayerWeaponEnergy<0f) {
          PlayerWeaponEnergy=0f; 
          PlayerWeaponEnergyState = 0;  // 0 = Fully drained     1 = Ready to shoot    2 = Weapon Switch in Progress
        }

        // Prepare Ziel
        Vector3 RichtungLaser;
        // The target assistant aims 1.8 above the focused enemy's position when that enemy is
        // within range. Otherwise the forearm, the aim point or the camera direction is used.
        if ( (Enemies.Enemy_Focus_id >= 0) && (Enemies.Enemy_Dist[Enemies.Enemy_Focus_id] < PlayerWeaponRange) && (TN_Menu.Player_TargetAssistant)) {
          Vector3 rd = Enemies.Enemy_pos[Enemies.Enemy_Focus_id];
          rd.y = rd.y + 1.8f;
          RichtungLaser = (rd -new_rigpos);
          RichtungLaser = RichtungLaser.normalized;          
        }
        else {
          if (contr_right) {
            if ( (TN_Menu.VR_ARM_Mode == 0) || (TN_Menu.VR_ARM_Mode == 1) || (TN_Menu.VR_ARM_Mode == 2)  || (TN_Menu.VR_ARM_Mode == 3) ) {
              RichtungLaser = GO_arm_rechts.transform.forward;
            } 
            else { 
              RichtungLaser = (expos - new_rigpos);
              RichtungLaser = RichtungLaser.normalized;
            }
          }
          else {
            RichtungLaser = play_cam_dir;
          }
        }

        // check Treffer .. Kanone......
        Vector3 test_pos = new_rigpos;
        // Hit scan steps 1 unit along the normalised direction, up to the range in metres (70 or
        // 140 steps). k ends as the beam length: a step below the terrain sets k to that step.
        // Every exit from the loop works by setting hinweg past k.
        int hinweg = 0;
        k = (int)PlayerWeaponRangeInM;
        while (hinweg < k) {
          hinweg++;
          test_pos = test_pos + RichtungLaser;
          float my_height = PrepareTerrain.READ_HIGH (test_pos.x, test_pos.z);
          if (test_pos.y < my_height) {
            k=hinweg;
            hinweg = 1996;
          }
          // convert current test_pos into grid x and z
          if (hinweg < k) {
            z = test_pos.z / 6f;
            x = test_pos.x / 6f;
            xxx = (int) x;
            zzz = (int) z;
            xx = (int) x;
            zz = (int) z;
            // The tile map covers grid cells 256..767 on each axis, stored 512 wide; a step
            // outside that band has no trees.
            ij = zzz-256 + ((xxx-256)*512);
            if ((xxx >= 256) && (xxx <= 767) && (zzz >= 256) && (zzz <= 767) && (RES.tile_map_tex [  ij ] < 255)) {
              // A tree is hit when the step is within tile_map_size.x of its centre, taken as half
              // its height above its base. The tree is marked 255, its eight UV entries in its
              // chunk are zeroed and the chunk mesh's UVs are reassigned, and an explosion and the
              // tree counter follow. The beam continues past the tree.
              float dx = RES.tile_map_pos [  ij  ].x - test_pos.x;
              float dz = RES.tile_map_pos [  ij  ].z - test_pos.z;
              float dy = RES.tile_map_pos [  ij  ].y + RES.tile_map_size [ij].y/2f - test_pos.y;
              float dd = dx*dx + dy*dy + dz*dz;
              float collider = RES.tile_map_size [ij].x*RES.tile_map_size [ij].x;
              if (dd < collider) {
                RES.tile_map_tex [ ij ] = 255;
                int grid_x = (zzz-256)/64;
                int grid_z = (xxx-256)/64;
                // Tree chunks cover 64 cells each, 8 per axis, and each tree owns eight UV entries
                // starting at its tile index times 8.
                int arrayindex = RES.tile_map_index [ij] * 4 * 2;
                for (int unsichtbar=0; unsichtbar < 8; unsichtbar++) {
                  PrepareTrees.ME_treeD_UV [grid_x + (8*grid_z)] [ arrayindex + unsichtbar].x = 0;
                  PrepareTrees.ME_treeD_UV [grid_x + (8*grid_z)] [ arrayindex + unsichtbar].y = 0;
                }
                PrepareTrees.ME_treesD [grid_x + (8*grid_z)].uv = PrepareTrees.ME_treeD_UV [grid_x + (8*grid_z)] ;
                Enemies.Start_Explosion (RES.tile_map_pos [  ij ].x,RES.tile_map_pos [  ij ].y,RES.tile_map_pos [  ij ].z,4);
                TN_Menu.TreesDestroyed_Player++;
              }
            }
          }
          if (hinweg < k) {
            // An enemy is hit when it is within range and less than sqrt 2 from a centre 1.8 above
            // its position; each firing frame that hits deals PlayerWeaponDamage. Health below 1
            // kills: the kill is counted by type, and the enemy is hidden and exploded. Setting
            // hinweg and j ends both loops at the first hit, and k is left as is, so the beam is
            // drawn at its full length.
            for (j=0; j<Enemies.Enemy_number; j++) {
              if ( Enemies.Enemy_Dist[j] < PlayerWeaponRange ) {
                move_x = test_pos.x - Enemies.Enemy_pos[j].x;
                move_y = test_pos.y -(Enemies.Enemy_pos[j].y+1.8f);
                move_z = test_pos.z - Enemies.Enemy_pos[j].z;  
                if ((move_x*move_x+move_y*move_y+move_z*move_z) < 2f) {
                  Enemies.Enemy_health[j] = Enemies.Enemy_health[j] - PlayerWeaponDamage;
                  if (Enemies.Enemy_health[j] < 1f) {
                    Enemies.Enemy_health[j] = 0f;
                    if (Enemies.Enemy_type [j] == 0) {TN_Menu.Killed_Pirate++;}
                    if (Enemies.Enemy_type [j] == 1) {TN_Menu.Killed_Captain++;}
                    if (Enemies.Enemy_type [j] == 5) {TN_Menu.Killed_Hegemony_Scout++;}
                    if (Enemies.Enemy_type [j] == 6) {TN_Menu.Killed_Hegemony_Normal++;}
                    if (Enemies.Enemy_type [j] == 7) {TN_Menu.Killed_Hegemony_Heavy++;}
                    if (Enemies.Enemy_type [j] == 8) {TN_Menu.Killed_Hegemony_Clone++;}
                    if (Enemies.Enemy_type [j] == 9) {TN_Menu.Killed_Hegemony_Clone_Mk2++;}
                    if (Enemies.Enemy_type [j] == 10) {TN_Menu.Killed_Hegemony_Clone_Mk3++;}

                    Enemies.GO_enemy[j].SetActive(false);
                    Enemies.Start_Explosion (Enemies.Enemy_pos [j].x , Enemies.Enemy_pos [j].y ,Enemies.Enemy_pos [j].z ,0);
                  }
                  hinweg = 1997;
                  j = 9999;
                }
              }

            }
          }
        }

        // Impact quad corners are scaled independently by 0.75..1.25 on each axis, rotated by a
        // random angle in 0..π, and written back to the mesh.
        float p1x=-0.5f;
        float p1y=-0.5f;
        float p2x= 0.5f;
        float p2y=-0.5f;
        float p3x= 0.5f;
        float p3y= 0.5f;
        float p4x=-0.5f;
        float p4y= 0.5f;
        float rrx = UnityEngine.Random.Range (0.75f,1.25f);
        float rry = UnityEngine.Random.Range (0.75f,1.25f);
        float ang=  UnityEngine.Random.Range (0f,3.1415925f);
        p1x=p1x*rrx;
        p1y=p1y*rry;
        p2x=p2x*rrx;
        p2y=p2y*rry;
        p3x=p3x*rrx;
        p3y=p3y*rry;
        p4x=p4x*rrx;
        p4y=p4y*rry;
        float sinang = Mathf.Sin (ang);
        float cosang = Mathf.Cos (ang);
        float t1x = (p1x*cosang) +(p1y*sinang);
        float t1y = (p1y*cosang) -(p1x*sinang);
        float t2x = (p2x*cosang) +(p2y*sinang);
        float t2y = (p2y*cosang) -(p2x*sinang);
        float t3x = (p3x*cosang) +(p3y*sinang);
        float t3y = (p3y*cosang) -(p3x*sinang);
        float t4x = (p4x*cosang) +(p4y*sinang);
        float t4y = (p4y*cosang) -(p4x*sinang);
        SpielerSchussBrizzle_VX [0] = new Vector3(t1x,t1y,0f);
        SpielerSchussBrizzle_VX [1] = new Vector3(t2x,t2y,0f);
        SpielerSchussBrizzle_VX [2] = new Vector3(t3x,t3y,0f);
        SpielerSchussBrizzle_VX [3] = new Vector3(t4x,t4y,0f);
        SpielerSchussBrizzle_MESH.vertices=SpielerSchussBrizzle_VX;

        // Zeichne Schuss 
        if  ( (TN_Menu.VR_ARM_Mode == 0) || (TN_Menu.VR_ARM_Mode == 1) || (  ((TN_Menu.VR_ARM_Mode == 2)||(TN_Menu.VR_ARM_Mode == 3)) && (contr_right) ) ) {
          // With an arm drawn, the impact sits 0.12 along the forearm's up vector and 0.9·(k-1)
          // along the beam, which is 62.1 units for k = 70. Otherwise it is offset 0.5 right and
          // 0.2 down from the shot origin.
          new_rigpos = GO_arm_rechts.transform.position;
          Vector3 scwruprichtung = GO_arm_rechts.transform.up;
          Vector3 richtplace = new_rigpos + 0f*RichtungLaser;
          Vector3 brizzi = 0.12f * scwruprichtung;
          SpielerSchussBrizzle.transform.position =  brizzi  + richtplace + (0.9f*(k-1)*RichtungLaser);  
        }
        else {
          SpielerSchussBrizzle.transform.position =  new_rigpos + new Vector3(0f,-0.2f,0f) + 0.5f*cam_right + (0.9f*(k-1)*RichtungLaser);
        }
        SpielerSchussBrizzle.transform.forward = play_cam_dir;
        SpielerSchussBrizzle.SetActive(true);

        // text schuss
        float schusv1=0f;
        // V coordinates of the four beam rows. They serve as UVs and, shifted by beam_row_offset,
        // as the rows' offsets from the beam axis.
        float schusv2=0.48235294f;
        float schusv3=0.5137255f;
        float schusv4=1f;
        if  ( (TN_Menu.VR_ARM_Mode == 0) || (TN_Menu.VR_ARM_Mode == 1) || (  ((TN_Menu.VR_ARM_Mode == 2)||(TN_Menu.VR_ARM_Mode == 3)) && (contr_right) ) ) {
          new_rigpos = GO_arm_rechts.transform.position;
          Vector3 scwruprichtung = GO_arm_rechts.transform.up;
          // Columns sit at 0, 1 and k units along the beam from a point 0.045 ahead of the
          // forearm. The outer rows start at column 1, and rows are offset along the forearm's up
          // vector.
          Vector3 rauso = new_rigpos + (0.045f*RichtungLaser);
          Vector3 raus0 = rauso + 0f*RichtungLaser;
          Vector3 raus1 = rauso + 1*RichtungLaser;
          Vector3 rausn = rauso + (k*RichtungLaser);

          float beam_row_offset = -0.38f;
          Vector3 e1 = (schusv1+beam_row_offset)*scwruprichtung;
          Vector3 e2 = (schusv2+beam_row_offset)*scwruprichtung;
          Vector3 e3 = (schusv3+beam_row_offset)*scwruprichtung;
          Vector3 e4 = (schusv4+beam_row_offset)*scwruprichtung;

          VX_SpielerSchuss [0] = e1+raus1;   //hinten links 
          VX_SpielerSchuss [1] = e1+rausn;   // vorne links
          VX_SpielerSchuss [2] = e2+raus0;   //hinten links   2.Zeile
          VX_SpielerSchuss [3] = e2+raus1;   //hinten rechts
          VX_SpielerSchuss [4] = e2+rausn;   //vorne rechts
          VX_SpielerSchuss [5] = e3+raus0;
          VX_SpielerSchuss [6] = e3+raus1;
          VX_SpielerSchuss [7] = e3+rausn;
          VX_SpielerSchuss [8] = e4+raus1;
          VX_SpielerSchuss [9] = e4+rausn;
        }
        else {
          // Without an arm the beam starts 0.5 right of the shot origin, and its rows are offset
          // vertically.
          Vector3 raus0 = (new_rigpos+(0.5f*cam_right)) + 0f*RichtungLaser;
          Vector3 raus1 = (new_rigpos+(0.5f*cam_right)) + 1*RichtungLaser;
          Vector3 rausn = (new_rigpos+(0.5f*cam_right)) + (k*RichtungLaser);
          float beam_row_offset = -0.7f;
          Vector3 e1 = new Vector3(0f,schusv1+beam_row_offset,0f);
          Vector3 e2 = new Vector3(0f,schusv2+beam_row_offset,0f);
          Vector3 e3 = new Vector3(0f,schusv3+beam_row_offset,0f);
          Vector3 e4 = new Vector3(0f,schusv4+beam_row_offset,0f);
          VX_SpielerSchuss [0] = e1+raus1;   //hinten links 
          VX_SpielerSchuss [1] = e1+rausn;   // vorne links
          VX_SpielerSchuss [2] = e2+raus0;   //hinten links   2.Zeile
          VX_SpielerSchuss [3] = e2+raus1;   //hinten rechts
          VX_SpielerSchuss [4] = e2+rausn;   //vorne rechts
          VX_SpielerSchuss [5] = e3+raus0;
          VX_SpielerSchuss [6] = e3+raus1;
          VX_SpielerSchuss [7] = e3+rausn;
          VX_SpielerSchuss [8] = e4+raus1;
          VX_SpielerSchuss [9] = e4+rausn;
        }
        ME_SpielerSchuss.vertices=VX_SpielerSchuss;

        // U repeats 6 times per 100 units: k = 70 gives anz 4.2, and uv2 = anz/k is always 0.06
        // for the 1-unit column. schussaniuv shifts every U, and the bounds are recalculated
        // because the vertices moved.
        float anz = (6f*k)/(100f);
        float uv1 = 0f+schussaniuv;
        float uv2 = (1f/k*anz)+schussaniuv;
        float uv3 = anz+schussaniuv;

        UV_SpielerSchuss[0].x = uv2;   //     Zeile1 unten links
        UV_SpielerSchuss[1].x = uv3;   //     Zeile 1 unten rechts
        UV_SpielerSchuss[2].x = uv1;   //     Zeile2 links
        UV_SpielerSchuss[3].x = uv2;   //     Zeile2 links1
        UV_SpielerSchuss[4].x = uv3;   //     Zeile2 rechts
        UV_SpielerSchuss[5].x = uv1;   //     Zeile3 links
        UV_SpielerSchuss[6].x = uv2;   //     Zeile3 links1
        UV_SpielerSchuss[7].x = uv3;   //     Zeile3 rechts
        UV_SpielerSchuss[8].x = uv2;    //     Zeile4 links1
        UV_SpielerSchuss[9].x = uv3;    //     Zeile4 rechts      

        UV_SpielerSchuss[0].y = schusv1;   //     Zeile1 unten links
        UV_SpielerSchuss[1].y = schusv1;   //     Zeile 1 unten rechts
        UV_SpielerSchuss[2].y = schusv2;   //     Zeile2 links
        UV_SpielerSchuss[3].y = schusv2;   //     Zeile2 links1
        UV_SpielerSchuss[4].y = schusv2;   //     Zeile2 rechts
        UV_SpielerSchuss[5].y = schusv3;   //     Zeile3 links
        UV_SpielerSchuss[6].y = schusv3;   //     Zeile3 links1
        UV_SpielerSchuss[7].y = schusv3;   //     Zeile3 rechts
        UV_SpielerSchuss[8].y = schusv4;    //     Zeile4 links1
        UV_SpielerSchuss[9].y = schusv4;    //     Zeile4 rechts      
        
        ME_SpielerSchuss.uv=UV_SpielerSchuss;
        ME_SpielerSchuss.RecalculateBounds();
        
        // Scrolls the texture by 0.03 per frame, wrapping to stay within 0..1.
        schussaniuv = schussaniuv - 0.03f;
        if (schussaniuv < 0f) {schussaniuv = schussaniuv + 1f;}

        GO_SpielerSchuss.SetActive(true);
        GO_arm_rechts_laser.SetActive(true);        
        // The muzzle overlay cycles through eight frames, one per firing frame: red for weapon 0,
        // blue for weapon 1.
        if (PlayerWeaponSelected == 0) {
          if (ARM_RECHTS_LASER_ANIM == 0) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT1; }
          if (ARM_RECHTS_LASER_ANIM == 1) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT2; }
          if (ARM_RECHTS_LASER_ANIM == 2) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT3; }
          if (ARM_RECHTS_LASER_ANIM == 3) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT4; }
          if (ARM_RECHTS_LASER_ANIM == 4) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT5; }
          if (ARM_RECHTS_LASER_ANIM == 5) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT6; }
          if (ARM_RECHTS_LASER_ANIM == 6) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT7; }
          if (ARM_RECHTS_LASER_ANIM == 7) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_ROT8; }
        }
        else {
          if (ARM_RECHTS_LASER_ANIM == 0) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU1; }
          if (ARM_RECHTS_LASER_ANIM == 1) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU2; }
          if (ARM_RECHTS_LASER_ANIM == 2) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU3; }
          if (ARM_RECHTS_LASER_ANIM == 3) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU4; }
          if (ARM_RECHTS_LASER_ANIM == 4) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU5; }
          if (ARM_RECHTS_LASER_ANIM == 5) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU6; }
          if (ARM_RECHTS_LASER_ANIM == 6) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU7; }
          if (ARM_RECHTS_LASER_ANIM == 7) {ARM_RECHTS_LASER_MR.material.mainTexture = ARM_RECHTS_LASER_TEX_BLAU8; }
        }

        ARM_RECHTS_LASER_ANIM ++;
        if (ARM_RECHTS_LASER_ANIM == 8) {ARM_RECHTS_LASER_ANIM = 0;}

        // Sound..... shot.....
        if ( SpielerSchuss_nexttime <= Time.time) {
          SpielerSchuss_aud.clip=SpielerSchuss_clip[PlayerWeaponSelected];
          SpielerSchuss_nexttime=Time.time+SpielerSchuss_clip_length[PlayerWeaponSelected];
          SpielerSchuss_aud.Play();
        }
      }
      else {
        SpielerSchuss_aud.Stop();
        SpielerSchuss_nexttime=0f;

        // Beam, impact and overlay are hidden on every frame without a shot.
        GO_SpielerSchuss.SetActive(false);
        SpielerSchussBrizzle.SetActive(false);
        GO_arm_rechts_laser.SetActive(false);
      }

      // Unlimited energy refills the weapon after the firing cost, so it never drains.
      if (TN_Menu.Unlimited_PlayerWeaponEnergy==true) {PlayerWeaponEnergy=100f;}


      if (HUDMapDisplay.escape_mode == 2) { // Player close to final scene and has to walk into Drop area
        // Sets this component's own transform to the rig position recorded before this frame's
        // move.
        transform.position = Previous_RIG_Position;  // Position sperren
      }

      // Health handling stops once the end screen shows. Invincibility refills health first;
      // otherwise regeneration of 0.015 per frame applies only below 34.375% of the maximum,
      // capped at the maximum.
      if (HUDMapDisplay.endscreen == false) {
        if (TN_Menu.Player_Invincible) {
          PlayerHealth = PlayerHealthMax;
        }
        if (PlayerHealth < (PlayerHealthMax*0.34375f) ) {PlayerHealth = PlayerHealth+PlayerHealthRegen;}
        if (PlayerHealth > PlayerHealthMax) {PlayerHealth = PlayerHealthMax;}
      }

      // Sonnen Sprite abgleichen....
      if (PrepareSky.SUNSPRITE_aktiv == true) { 
        // The sun sprite stays at a fixed distance from the camera along its direction.
        PrepareSky.SUNSPRITE.transform.position = play_cam_pos + PrepareSky.SUNSPRITE_DISTANCE*PrepareSky.SUNSPRITE_DIR;
      }     

      if (HUDMapDisplay.Helm_is_visible == true) { 
        Vector3 HELM_pos = new Vector3(0f,0f,0f); 
        // Helmet distance settings 0, 1 and 2 put the sphere 0.15, 0.10 or 0.05 ahead of the
        // camera and slightly below it; any other setting leaves it at the world origin.
        if (TN_Menu.Helm_Distance == 0) {
          HELM_pos = (Camera.main.transform.position) + (0.15f*Camera.main.transform.forward);
          HELM_pos.y = HELM_pos.y - 0.08f;  
        }
        if (TN_Menu.Helm_Distance == 1) {
          HELM_pos = (Camera.main.transform.position) + (0.10f*Camera.main.transform.forward);
          HELM_pos.y = HELM_pos.y - 0.07f;  
        }
        if (TN_Menu.Helm_Distance == 2) {
          HELM_pos = (Camera.main.transform.position) + (0.05f*Camera.main.transform.forward);
          HELM_pos.y = HELM_pos.y - 0.035f;  
        }
        HUDMapDisplay.HUDSPHERE.transform.position = HELM_pos;
      }



    }
  } 
}
