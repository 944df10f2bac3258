/*
 * Turns the menu's selection indices into concrete game settings on the shared TN_Menu object, and
 * applies the chosen screen mode. Update_Settings reads the index arrays RSB_SETTINGS_VALUE and
 * GAME_SETTINGS_VALUE and writes the matching values into TN_Menu fields.
 * RSB_UPDATE_PHYS_PARAMETER then derives the lighting constants from the sun angle that
 * Update_Settings stored. Set_Display_Mode reads two further entries of GAME_SETTINGS_VALUE, which
 * Update_Settings never reads, and calls Screen.SetResolution. Each setting is a chain of separate
 * ifs with no else, so an index outside a setting's listed cases leaves that TN_Menu field at its
 * previous value.
 */
using UnityEngine;

public partial class MENURES : MonoBehaviour
{
 	/// <summary>
 	/// settings 0 maps RSB_SETTINGS_VALUE and settings 1 maps GAME_SETTINGS_VALUE; any other value
 	/// changes nothing. Each branch reads indices up to 15, so its array must hold at least 16
 	/// entries.
 	/// </summary>
 	void Update_Settings(int settings)
 	{

 			// Physik
 			if(settings == 0)
 			{
				// a is reused as the slot index for each setting below, so every block reads the
				// slot set just above it.
				short a=0;
				// Calculate_Shadows 
				if(RSB_SETTINGS_VALUE[a] == 0) { TN_Menu.Calculate_Shadows= false; }
				if(RSB_SETTINGS_VALUE[a] == 1) { TN_Menu.Calculate_Shadows= true; }

				a=1;
				// Calculate_Shadows_Sun 
				if(RSB_SETTINGS_VALUE[a] == 0) { TN_Menu.Calculate_Shadows_Sun_x= 0; TN_Menu.Calculate_Shadows_Sun_y= -1; }
				if(RSB_SETTINGS_VALUE[a] == 1) { TN_Menu.Calculate_Shadows_Sun_x= 1; TN_Menu.Calculate_Shadows_Sun_y= -1; }
				if(RSB_SETTINGS_VALUE[a] == 2) { TN_Menu.Calculate_Shadows_Sun_x= 1; TN_Menu.Calculate_Shadows_Sun_y= 0; }
				if(RSB_SETTINGS_VALUE[a] == 3) { TN_Menu.Calculate_Shadows_Sun_x= 1; TN_Menu.Calculate_Shadows_Sun_y= 1; }
				if(RSB_SETTINGS_VALUE[a] == 4) { TN_Menu.Calculate_Shadows_Sun_x= 0; TN_Menu.Calculate_Shadows_Sun_y= 1; }
				if(RSB_SETTINGS_VALUE[a] == 5) { TN_Menu.Calculate_Shadows_Sun_x= -1; TN_Menu.Calculate_Shadows_Sun_y= 1; }
				if(RSB_SETTINGS_VALUE[a] == 6) { TN_Menu.Calculate_Shadows_Sun_x= -1; TN_Menu.Calculate_Shadows_Sun_y= 0; }
				if(RSB_SETTINGS_VALUE[a] == 7) { TN_Menu.Calculate_Shadows_Sun_x= -1; TN_Menu.Calculate_Shadows_Sun_y= -1; }

				a=2;
				// Calculate_Shadows_Sunangle 
				if(RSB_SETTINGS_VALUE[a] == 0) { TN_Menu.Calculate_Shadows_Sunangle= 0;}
				if(RSB_SETTINGS_VALUE[a] == 1) { TN_Menu.Calculate_Shadows_Sunangle= 10;}
				if(RSB_SETTINGS_VALUE[a] == 2) { TN_Menu.Calculate_Shadows_Sunangle= 25;}
				if(RSB_SETTINGS_VALUE[a] == 3) { TN_Menu.Calculate_Shadows_Sunangle= 45;}
				if(RSB_SETTINGS_VALUE[a] == 4) { TN_Menu.Calculate_Shadows_Sunangle= 75;}

				a=3;
				// Force_Weather
				if(RSB_SETTINGS_VALUE[a] == 0) { TN_Menu.Force_Weather =0; }
				if(RSB_SETTINGS_VALUE[a] == 1) { TN_Menu.Force_Weather =1; }
				if(RSB_SETTINGS_VALUE[a] == 2) { TN_Menu.Force_Weather =3; }
				if(RSB_SETTINGS_VALUE[a] == 3) { TN_Menu.Force_Weather =2; }

				// Rumble Soccer
				a=4;
				// Index 0 only clears the flag and leaves TN_Menu.RSB_Group as it was. The group
				// values are copied only when the mode is switched on.
				if(RSB_SETTINGS_VALUE[a] == 0) { TN_Menu.RSB_Mode=false; }
				if(RSB_SETTINGS_VALUE[a] == 1) 
				{
					TN_Menu.RSB_Mode=true; 
					if(RES_FULL_AVAIL == false)
					{
						// Without RES_FULL_AVAIL, slots 5 to 9 are capped at 1 before they are
						// copied. The cap is written back into RSB_SETTINGS_VALUE, so the menu's
						// own stored choice also drops. For example, a 3 in slot 7 becomes 1.
						if(RSB_SETTINGS_VALUE[5] >1) {RSB_SETTINGS_VALUE[5]=1;}
						if(RSB_SETTINGS_VALUE[6] >1) {RSB_SETTINGS_VALUE[6]=1;}
						if(RSB_SETTINGS_VALUE[7] >1) {RSB_SETTINGS_VALUE[7]=1;}
						if(RSB_SETTINGS_VALUE[8] >1) {RSB_SETTINGS_VALUE[8]=1;}
						if(RSB_SETTINGS_VALUE[9] >1) {RSB_SETTINGS_VALUE[9]=1;}
					}

					// Slots a+1 to a+5, that is 5 to 9, fill RSB_Group[0] to RSB_Group[4] in
					// order. This must run after the cap above so the groups see the capped
					// values.
					TN_Menu.RSB_Group[0]=RSB_SETTINGS_VALUE[a+1];
					TN_Menu.RSB_Group[1]=RSB_SETTINGS_VALUE[a+2];
					TN_Menu.RSB_Group[2]=RSB_SETTINGS_VALUE[a+3];
					TN_Menu.RSB_Group[3]=RSB_SETTINGS_VALUE[a+4];
					TN_Menu.RSB_Group[4]=RSB_SETTINGS_VALUE[a+5];
				}
				// Player_Invincible
				a=10;
				// The levels build on each other: 0 sets neither flag, 1 sets auto-repair only,
				// and 2 sets auto-repair plus invincibility.
				if(RSB_SETTINGS_VALUE[a] == 0)
				{
					TN_Menu.HUDGRIZZLE_AUTOREPAIR = false; 
					TN_Menu.Player_Invincible=false;
				}
				if(RSB_SETTINGS_VALUE[a] == 1)
				{
					TN_Menu.HUDGRIZZLE_AUTOREPAIR = true;
					TN_Menu.Player_Invincible=false;
				}
				if(RSB_SETTINGS_VALUE[a] == 2)
				{
					TN_Menu.HUDGRIZZLE_AUTOREPAIR = true;
					TN_Menu.Player_Invincible=true;
				}

				// Fuel9999
				a=11;
				// Index 0 clears both unlimited flags, and indices 1, 2 and 3 each set both.
				if(RSB_SETTINGS_VALUE[a] == 0) 
				{
					TN_Menu.Unlimited_Jumpjetfuel=false;
					TN_Menu.Unlimited_PlayerWeaponEnergy=false;
				}
				if(RSB_SETTINGS_VALUE[a] == 1)
				{
					TN_Menu.Unlimited_Jumpjetfuel=true;
					TN_Menu.Unlimited_PlayerWeaponEnergy=true;
				}
				if(RSB_SETTINGS_VALUE[a] == 2)
				{
					TN_Menu.Unlimited_Jumpjetfuel=true;
					TN_Menu.Unlimited_PlayerWeaponEnergy=true;
				}
				if(RSB_SETTINGS_VALUE[a] == 3)
				{
					TN_Menu.Unlimited_Jumpjetfuel=true;
					TN_Menu.Unlimited_PlayerWeaponEnergy=true;
				}


				// PlayerSpeed
				a=12;
				// Each higher index adds to the one before. For example, index 4 turns on
				// Walk_on_Congrete and FixDiagMovement, doubles the turn speed setting from 12 to
				// 16 and triples Player_Speed from 12 to 36. Index 5 keeps those and raises
				// Player_Speed to 60.
				if(RSB_SETTINGS_VALUE[a] == 0)
				 { TN_Menu.Walk_on_Congrete= false;TN_Menu.FixDiagMovement=false;TN_Menu.Player_Speed= 12.00f;TN_Menu.Player_TurnSpeed= 12.00f;}
				if(RSB_SETTINGS_VALUE[a] == 1)
				 { TN_Menu.Walk_on_Congrete= false;TN_Menu.FixDiagMovement=true;TN_Menu.Player_Speed= 12.00f;TN_Menu.Player_TurnSpeed= 12.00f;}
				if(RSB_SETTINGS_VALUE[a] == 2) 
				 { TN_Menu.Walk_on_Congrete= false;TN_Menu.FixDiagMovement=true;TN_Menu.Player_Speed= 24.00f;TN_Menu.Player_TurnSpeed= 12.00f;}
				if(RSB_SETTINGS_VALUE[a] == 3) 
				 { TN_Menu.Walk_on_Congrete= true;TN_Menu.FixDiagMovement=true;TN_Menu.Player_Speed= 24.00f;TN_Menu.Player_TurnSpeed= 12.00f;}
				if(RSB_SETTINGS_VALUE[a] == 4) 
				 { TN_Menu.Walk_on_Congrete= true;TN_Menu.FixDiagMovement=true;TN_Menu.Player_Speed= 36.00f;TN_Menu.Player_TurnSpeed= 16.00f;}
				if(RSB_SETTINGS_VALUE[a] == 5) 
				 { TN_Menu.Walk_on_Congrete= true;TN_Menu.FixDiagMovement=true;TN_Menu.Player_Speed= 60.00f;TN_Menu.Player_TurnSpeed= 16.00f;}

				
				a=13;
				if(RSB_SETTINGS_VALUE[a] == 0 ) { TN_Menu.Player_TargetAssistant=false; }
				if(RSB_SETTINGS_VALUE[a] == 1 ) { TN_Menu.Player_TargetAssistant=true; }


				a=14;
				// Hide_Enemy_Buckets
				if(RSB_SETTINGS_VALUE[a] == 0 ) { TN_Menu.Hide_Enemy_Buckets=true; TN_Menu.Unlimited_Sensor_Range=false;}
				if(RSB_SETTINGS_VALUE[a] == 1 ) { TN_Menu.Hide_Enemy_Buckets=false;TN_Menu.Unlimited_Sensor_Range=false;}
				if(RSB_SETTINGS_VALUE[a] == 2 ) { TN_Menu.Hide_Enemy_Buckets=false;TN_Menu.Unlimited_Sensor_Range=true;}



				a=15;
				// Slot 15 is a plain on/off toggle, with 0 meaning off.
				if(RSB_SETTINGS_VALUE[a] == 0) 
					{ 
						TN_Menu.Clueless_Enemies=false;
					}
				if(RSB_SETTINGS_VALUE[a] == 1) 
					{ 
						TN_Menu.Clueless_Enemies=true;
					}
 			}



 			// Grafik
 			if(settings == 1)
 			{

 				short a=0;

				// Playmusic 
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.PLAY_MUSIC = false; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=1.0f;}
				if(GAME_SETTINGS_VALUE[a] == 2) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=0.75f;}
				if(GAME_SETTINGS_VALUE[a] == 3) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=0.5f;}
				if(GAME_SETTINGS_VALUE[a] == 4) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=0.4f;}
				if(GAME_SETTINGS_VALUE[a] == 5) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=0.3f;}
				if(GAME_SETTINGS_VALUE[a] == 6) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=0.2f;}
				if(GAME_SETTINGS_VALUE[a] == 7) { TN_Menu.PLAY_MUSIC = true; TN_Menu.PLAY_MUSIC_VOL=0.1f;}

				a=1;
				// Play Sound_VOL 
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.PLAY_SOUND_VOL = 1.0f; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.PLAY_SOUND_VOL = 0.75f; }
				if(GAME_SETTINGS_VALUE[a] == 2) { TN_Menu.PLAY_SOUND_VOL = 0.5f; }
				if(GAME_SETTINGS_VALUE[a] == 3) { TN_Menu.PLAY_SOUND_VOL = 0.4f; }
				if(GAME_SETTINGS_VALUE[a] == 4) { TN_Menu.PLAY_SOUND_VOL = 0.3f; }
				if(GAME_SETTINGS_VALUE[a] == 5) { TN_Menu.PLAY_SOUND_VOL = 0.2f; }
				if(GAME_SETTINGS_VALUE[a] == 6) { TN_Menu.PLAY_SOUND_VOL = 0.1f; }
				if(GAME_SETTINGS_VALUE[a] == 7) { TN_Menu.PLAY_SOUND_VOL = 0.0f; }

				a=2;
				// PLAY_RAIN_ALLOWED
				if(GAME_SETTINGS_VALUE[a] == 0) 
					{ 
						// The index is stored unchanged as 0, 1 or 2.
						TN_Menu.PLAY_RAIN_ALLOWED = 0;
					}
				if(GAME_SETTINGS_VALUE[a] == 1) 
					{ 
						TN_Menu.PLAY_RAIN_ALLOWED = 1; 
					}
				if(GAME_SETTINGS_VALUE[a] == 2) 
					{ 
						TN_Menu.PLAY_RAIN_ALLOWED = 2; 
					}

				// Index 0 hides the health, weapon icon and energy displays and sets Kompass_Mode
				// 0. Index 1 shows them with mode 1. Indices 2 and 3 both use mode 2, and only
				// index 3 also sets Helm_visible.
				a=3;
				// ZIELANZEIGE
				if(GAME_SETTINGS_VALUE[a] == 0) 
					{ 
						TN_Menu.Kompass_Mode = 0; 
						TN_Menu.Show_Health=false;
						TN_Menu.Show_Weapon_Icon=false;
						TN_Menu.Show_WeaponEnergy=false;
						TN_Menu.Helm_visible = false;
					}
				if(GAME_SETTINGS_VALUE[a] == 1) 
					{ 
						TN_Menu.Kompass_Mode = 1; 
						TN_Menu.Show_Health=true;
						TN_Menu.Show_Weapon_Icon=true;
						TN_Menu.Show_WeaponEnergy=true;
						TN_Menu.Helm_visible = false;
					}
				if(GAME_SETTINGS_VALUE[a] == 2) 
					{ 
						TN_Menu.Kompass_Mode = 2; 
						TN_Menu.Show_Health=true;
						TN_Menu.Show_Weapon_Icon=true;
						TN_Menu.Show_WeaponEnergy=true;
						TN_Menu.Helm_visible = false;
					}
					if(GAME_SETTINGS_VALUE[a] == 3) 
					{ 
						TN_Menu.Kompass_Mode = 2; 
						TN_Menu.Show_Health=true;
						TN_Menu.Show_Weapon_Icon=true;
						TN_Menu.Show_WeaponEnergy=true;
						TN_Menu.Helm_visible = true;
					}

				a=4;
				// DROPMODE
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.Skip_Drop =true; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.Skip_Drop =false; }

				// The index is copied into VR_ARM_Mode without any mapping or range check.
				a=5;
				// ARM_MODE 
				TN_Menu.VR_ARM_Mode =GAME_SETTINGS_VALUE[a];
					
				a=6;
				// The stored value is tan(angle) * 30, not the angle itself. The indices are not
				// in angle order: 0 is -15, 1 is 0, then -20, -10, -5, 5, 10 and 15 degrees. For
				// example, index 0 gives tan(-15°) ≈ -0.268, and -0.268 * 30 ≈ -8.04.
				a=7;
				// CONTROLLER_ANGLE 
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(-15.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(00.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 2) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(-20.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 3) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(-10.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 4) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(-05.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 5) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(05.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 6) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(10.00f* Mathf.Deg2Rad)*30.0f;}
				if(GAME_SETTINGS_VALUE[a] == 7) { TN_Menu.CONTROLLER_ANGLE =Mathf.Tan(15.00f* Mathf.Deg2Rad)*30.0f;}

				// Slots 8 and 9 are skipped here because Set_Display_Mode reads them.
				a=10;
				// TEX_FILTER_MODE 
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.TEX_FILTER_MODE =0; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.TEX_FILTER_MODE =1; }
				if(GAME_SETTINGS_VALUE[a] == 2) { TN_Menu.TEX_FILTER_MODE =2; }

				a=11;
				// RainSnTyp 
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.RainSnowType =0; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.RainSnowType =1; }
				if(GAME_SETTINGS_VALUE[a] == 2) { TN_Menu.RainSnowType =2; }

				// Index 1 stores 5 and index 2 stores 3, so the stored value is not the index.
				a=12;
				// WASSERMODUS 
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.WasserModus =0; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.WasserModus =5; }
				if(GAME_SETTINGS_VALUE[a] == 2) { TN_Menu.WasserModus =3; }



				// SHOW HELP ON STARTUP
				a=13;
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.Show_Help_on_startup = false; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.Show_Help_on_startup = true; }

				// DEBUG MODE
				a=14;
				// Index 0 turns DEBUG_Mode on and index 1 turns it off, the reverse order of the
				// neighbouring toggles.
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.DEBUG_Mode=true; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.DEBUG_Mode=false; }

				// FPS Anzeige
				a=15;
				if(GAME_SETTINGS_VALUE[a] == 0) { TN_Menu.FPS_DEBUG_ANZEIGE=false; }
				if(GAME_SETTINGS_VALUE[a] == 1) { TN_Menu.FPS_DEBUG_ANZEIGE=true; }
 			}

 	}
 	/// <summary>
 	/// Sets default lighting constants, then replaces them for sun angles 0, 10, 25 and 75. An
 	/// angle of 45 keeps the defaults: Sun_z 2.5, Phong 162, ambient offset 100, light factor 0.75
 	/// and shadow factor 0.175. The method reads only Calculate_Shadows_Sunangle, so it reflects a
 	/// new menu choice only if it runs after Update_Settings(0).
 	/// </summary>
 	void RSB_UPDATE_PHYS_PARAMETER()
 	{
		TN_Menu.Calculate_Shadows_Sun_z =2.5f;
		TN_Menu.Calculate_Shadows_Phong_Factor =162f;
		TN_Menu.Calculate_Shadows_Ambient_Offset = 100.0f;
		TN_Menu.Calculate_Shadows_Light_Factor =0.75f;
		TN_Menu.Calculate_Shadows_Shadow_Factor =0.175f;
		// The defaults must be written first, because each if below overrides only its own angle
		// and no else branch restores them.
		if (TN_Menu.Calculate_Shadows_Sunangle == 0)
		{
			TN_Menu.Calculate_Shadows_Sun_z =1.0f;
			TN_Menu.Calculate_Shadows_Phong_Factor =255f;
			TN_Menu.Calculate_Shadows_Ambient_Offset = 0.0f;
			TN_Menu.Calculate_Shadows_Light_Factor =0.25f;
			// At angles 0 and 10 the shadow factor is set equal to the light factor, which is 0.25
			// and 0.5 respectively.
			TN_Menu.Calculate_Shadows_Shadow_Factor =TN_Menu.Calculate_Shadows_Light_Factor;
		}
		if (TN_Menu.Calculate_Shadows_Sunangle == 10)
		{
			TN_Menu.Calculate_Shadows_Sun_z =1.0f;
			TN_Menu.Calculate_Shadows_Phong_Factor =210f;
			TN_Menu.Calculate_Shadows_Ambient_Offset = 30.0f;
			TN_Menu.Calculate_Shadows_Light_Factor =0.5f;
			TN_Menu.Calculate_Shadows_Shadow_Factor =TN_Menu.Calculate_Shadows_Light_Factor;
		}
		if (TN_Menu.Calculate_Shadows_Sunangle == 25)
		{
			TN_Menu.Calculate_Shadows_Sun_z =1.0f;
			TN_Menu.Calculate_Shadows_Phong_Factor =128f;
			TN_Menu.Calculate_Shadows_Ambient_Offset = 36.0f;
			TN_Menu.Calculate_Shadows_Light_Factor =0.75f;
			TN_Menu.Calculate_Shadows_Shadow_Factor =0.125f;
		}

		// The steepest angle raises the sun height to 4.5 and gives the highest light factor,
		// 0.85.
		if (TN_Menu.Calculate_Shadows_Sunangle == 75)
		{
			TN_Menu.Calculate_Shadows_Sun_z =4.5f;
			TN_Menu.Calculate_Shadows_Phong_Factor =182f;
			TN_Menu.Calculate_Shadows_Ambient_Offset = 120.0f;
			TN_Menu.Calculate_Shadows_Light_Factor =0.85f;
			TN_Menu.Calculate_Shadows_Shadow_Factor =0.2f;
		}

 	}



	/// <summary>
	/// Slot 8 picks windowed (0), fullscreen via the bool overload (1) or exclusive fullscreen (2).
	/// Slot 9 picks one of eight sizes, whose indices are not sorted by size: index 3 is 1280x800
	/// and index 6 is 1600x900. The call happens only when the matching TN_Menu.videomode flag is
	/// true; otherwise, or for any other slot 8 value, the resolution stays as it was.
	/// </summary>
	void Set_Display_Mode()
	{

			// RESOLUTION
			if(GAME_SETTINGS_VALUE[8] == 0) {
				// WINDOW
					if(TN_Menu.videomode_640x480 && (GAME_SETTINGS_VALUE[9] == 0)) { Screen.SetResolution(640,480,false);}
					if(TN_Menu.videomode_1024x768 && (GAME_SETTINGS_VALUE[9] == 1)) { Screen.SetResolution(1024,768,false);}
					if(TN_Menu.videomode_1280x960 && (GAME_SETTINGS_VALUE[9] == 2)) { Screen.SetResolution(1280,960,false);}
					if(TN_Menu.videomode_1280x800 && (GAME_SETTINGS_VALUE[9] == 3)) { Screen.SetResolution(1280,800,false);}
					if(TN_Menu.videomode_1440x900 && (GAME_SETTINGS_VALUE[9] == 4)) { Screen.SetResolution(1440,900,false);}
					if(TN_Menu.videomode_1680x1050 && (GAME_SETTINGS_VALUE[9] == 5)) { Screen.SetResolution(1680,1050,false);}
					if(TN_Menu.videomode_1600x900 && (GAME_SETTINGS_VALUE[9] == 6)) { Screen.SetResolution(1600,900,false);}
					if(TN_Menu.videomode_1920x1080 && (GAME_SETTINGS_VALUE[9] == 7)) { Screen.SetResolution(1920,1080,false);}
			}
			// Passing true uses the bool form of Screen.SetResolution rather than naming a
			// FullScreenMode, unlike the exclusive block below.
			if(GAME_SETTINGS_VALUE[8] == 1) {
				// Fullscreen Window
					if(TN_Menu.videomode_640x480 && (GAME_SETTINGS_VALUE[9] == 0)) { Screen.SetResolution(640,480, true);}
					if(TN_Menu.videomode_1024x768 && (GAME_SETTINGS_VALUE[9] == 1)) { Screen.SetResolution(1024,768, true);}
					if(TN_Menu.videomode_1280x960 && (GAME_SETTINGS_VALUE[9] == 2)) { Screen.SetResolution(1280,960, true);}
					if(TN_Menu.videomode_1280x800 && (GAME_SETTINGS_VALUE[9] == 3)) { Screen.SetResolution(1280,800, true);}
					if(TN_Menu.videomode_1440x900 && (GAME_SETTINGS_VALUE[9] == 4)) { Screen.SetResolution(1440,900, true);}
					if(TN_Menu.videomode_1680x1050 && (GAME_SETTINGS_VALUE[9] == 5)) { Screen.SetResolution(1680,1050, true);}
					if(TN_Menu.videomode_1600x900 && (GAME_SETTINGS_VALUE[9] == 6)) { Screen.SetResolution(1600,900, true);}
					if(TN_Menu.videomode_1920x1080 && (GAME_SETTINGS_VALUE[9] == 7)) { Screen.SetResolution(1920,1080, true);}
			}
			// This block uses the same size table as the two blocks above but requests
			// FullScreenMode.ExclusiveFullScreen.
			if(GAME_SETTINGS_VALUE[8] == 2) {
				// Fullscreen
					if(TN_Menu.videomode_640x480 && (GAME_SETTINGS_VALUE[9] == 0)) { Screen.SetResolution(640,480, FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1024x768 && (GAME_SETTINGS_VALUE[9] == 1)) { Screen.SetResolution(1024,768,  FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1280x960 && (GAME_SETTINGS_VALUE[9] == 2)) { Screen.SetResolution(1280,960,  FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1280x800 && (GAME_SETTINGS_VALUE[9] == 3)) { Screen.SetResolution(1280,800,  FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1440x900 && (GAME_SETTINGS_VALUE[9] == 4)) { Screen.SetResolution(1440,900,  FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1680x1050 && (GAME_SETTINGS_VALUE[9] == 5)) { Screen.SetResolution(1680,1050,  FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1600x900 && (GAME_SETTINGS_VALUE[9] == 6)) { Screen.SetResolution(1600,900,  FullScreenMode.ExclusiveFullScreen);}
					if(TN_Menu.videomode_1920x1080 && (GAME_SETTINGS_VALUE[9] == 7)) { Screen.SetResolution(1920,1080,  FullScreenMode.ExclusiveFullScreen);}
			}


	}




}
