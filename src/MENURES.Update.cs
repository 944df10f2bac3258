/*
 * Runs the main menu once per frame. It gathers keyboard, mouse, gamepad and VR-controller input
 * into one-frame flags, then moves and turns the camera and the map preview, and cycles through
 * the available missions. When the mission changes or a rebuild is requested, it reads the mission
 * file and its terrain file and rebuilds the shaded preview texture, the height mesh and the info
 * text. It also hit-tests a pointer ray against two settings panels to change values, and draws a
 * cursor and an animated laser beam. Several flags are written late in a frame and only read early
 * in the next one.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public partial class MENURES : MonoBehaviour
{

    void Update()
    {
		int index;
		int i, j;
		int i_2, j_2;
		int t1, t2, t3;
		int old_NMIS;

		// Restarts the music clip whenever its length has elapsed since the last start, which
		// loops it for as long as PLAY_MUSIC_OK stays true.
		if (TN_Menu.PLAY_MUSIC_OK) {
			if (Time.time > tn_music_next_time) {
				tn_music_as.Play();
				tn_music_next_time = Time.time + tn_music_length;
			}
		}

		// Flattens the camera's forward vector onto the ground plane so that walking never changes
		// height; the right vector (z, 0, -x) turns forward (0,0,1) into (1,0,0).
		blickrichtung = MY_CAM.transform.TransformDirection(Vector3.forward);
		blickrichtung.y = 0;
		blickrichtung = blickrichtung.normalized;

		blickrichtung_rechts.x = blickrichtung.z;
		blickrichtung_rechts.y = 0;
		blickrichtung_rechts.z = -blickrichtung.x;

		// VR mode is re-read every frame, so plugging in or removing a headset switches the
		// control scheme without a restart.
		if (XRDevice.isPresent) {
			TN_Menu.VR_Mode = true;
		} else {
			TN_Menu.VR_Mode = false;
		}

		// XBOX Controller

		bool space_pressed = false;
		bool backspace_pressed = false;
		bool enter_pressed = false;
		bool r_usekey_pressed = false;
		bool r_gripkey_pressed = false;
		bool r_triggerkey_pressed = false;
		bool r_menukey_pressed = false;

		bool l_triggerkey_pressed = false;

		// xbox_contr, contr_left and contr_right are refreshed near the end of Update, so this
		// input block uses the values from the previous frame.
		if (TN_Menu.xbox_contr) {
			if	(Input.GetButtonDown ("Fire2")) {
				r_usekey_pressed = true;
			}
			if	(Input.GetButtonDown ("Fire3")) {
				r_gripkey_pressed = true;
			}
			if	(Input.GetButtonDown ("Fire4")) {
				r_triggerkey_pressed = true;
			}		
			if	(Input.GetKeyDown ("joystick button 7")) {
				r_menukey_pressed = true;
			}		
		}


		// rechter Vive Controller

		if (TN_Menu.contr_right) {


			// Works as a one-shot with hysteresis: pushing the pad past 0.8 fires space once, and
			// it cannot fire again until the pad drops below 0.2. The left side mirrors this at
			// -0.8 and -0.2 for backspace.
			if (TN_Menu.VR_contr_right.pad_x > 0.8f) {
					if (!touchpad_r_is_right_last) {
					space_pressed = true;
				}
				touchpad_r_is_right_last = true;
			}
			if (TN_Menu.VR_contr_right.pad_x < 0.2f) {
				touchpad_r_is_right_last = false;
			}
			if (TN_Menu.VR_contr_right.pad_x < -0.8f) {
					if (!touchpad_r_is_left_last) {
					backspace_pressed = true;
				}
				touchpad_r_is_left_last = true;
			}

			if (TN_Menu.VR_contr_right.pad_x > -0.2f) {
				touchpad_r_is_left_last = false;
			}

		}


		// left Controller 

		if (TN_Menu.contr_left) {			
			// The left trigger only counts as a quit request while the controller is held above
			// the headset, so a normal trigger press does nothing here.
			if ((TN_Menu.VR_contr_left.triggerPressed && TN_Menu.controller_left.transform.position.y > Camera.main.transform.position.y))
			{
				l_triggerkey_pressed = true;		
			}
		}


		// exit

		if (l_triggerkey_pressed || r_menukey_pressed || Input.GetKeyDown ("escape")) {
			// Settings are saved and the music is stopped before the application quits.
			WriteSettings ();
			if (TN_Menu.PLAY_MUSIC_OK) {
				tn_music_as.Stop ();
				TN_Menu.PLAY_MUSIC_OK = false;
			}
			Cursor.lockState = CursorLockMode.None;
			Application.Quit ();
		}

		// space + backspace

		if (Input.GetKeyDown ("space") | space_pressed | r_usekey_pressed) {
			// Merges the keyboard, the right touchpad and the gamepad buttons into one flag each,
			// so the mission-stepping code below only tests space_pressed and backspace_pressed.
			space_pressed = true;
		}
		if (Input.GetKeyDown ("backspace") | backspace_pressed | r_gripkey_pressed) {
			backspace_pressed = true;
		}


		// RIGHT Trigger

		if (Input.GetAxis ("XboxRightTrigger") < 0.3f) {
			xbox_TriggerPressed_last = false;
		}
		xbox_TriggerPressed_once = false;
		if (Input.GetAxis ("XboxRightTrigger") > 0.8f) {
			if (!xbox_TriggerPressed_last) {
				xbox_TriggerPressed_once = true;
			}
			xbox_TriggerPressed_last = true;
		}


		// Left + Right VR Contr. Trigger & M1 of Mouse

		if (TN_Menu.contr_right) {
			// contr_triggerPressed_once is computed later in the frame, so a VR trigger click is
			// seen one frame late here.
			if (Input.GetMouseButtonDown (0) || contr_triggerPressed_once) {
				enter_pressed = true;
			}
		}		
		if (TN_Menu.xbox_contr) {
			if (Input.GetMouseButtonDown(0) || xbox_TriggerPressed_once) {
				enter_pressed = true;
			}
		}


		//  Kopfrotation + Neigung

		float RIGHTSTRAFE = 0f;

		// In VR the headset drives the view, so the horizontal axis rotates the map preview
		// instead. Forward movement and strafing stay at zero.
		if (TN_Menu.VR_Mode) {

			// VR Mode

			current_map_rotation  += (Input.GetAxis("Horizontal") * 60f * Time.deltaTime);

		} else {

	        // The gamepad stick adds its input in the same direction as the mouse for yaw and with
	        // the opposite sign for pitch, so both devices tilt the view the same way.
	        current_head_rotation += (Input.GetAxis("Mouse X") * 8f * speed * Time.deltaTime);
	        current_head_neigung  -= (Input.GetAxis("Mouse Y") * 8f * speed * Time.deltaTime);
	        current_head_rotation += (Input.GetAxis("XboxRightStickX") * 8f * speed * Time.deltaTime);
	        current_head_neigung  += (Input.GetAxis("XboxRightStickY") * 8f * speed * Time.deltaTime);

			RIGHTSTRAFE += (Input.GetAxis("Horizontal") * 0.15f * speed);		
		
			// Yaw is wrapped into 0..360 and pitch is clamped to ±88 degrees, so the view can
			// never flip over the vertical.
			if	(current_head_rotation > 360f) {
				current_head_rotation -= 360f;
				}
				
			if	(current_head_rotation < 0f) {
				current_head_rotation += 360f;
				}
			
			if	(current_head_neigung < -88f) {
				current_head_neigung = -88f;
				}	
			if	(current_head_neigung > 88f) {
				current_head_neigung = 88f;
				}

			// Resets this object to a fixed start pose; the camera offset that the movement code
			// adds to MY_CAM is not touched.
			if	(Input.GetKeyDown("c") || Input.GetAxis ("XboxDPadY") < -0.5f) {
				transform.position = new Vector3(0f, 1.5f, 0f);
				current_head_rotation = 90f;
				current_head_neigung = 0f;
				}

			transform.rotation = Quaternion.Euler(current_head_neigung, current_head_rotation, 0f);
		}

		// Hotkeys HILFEBILDSCHIRM

		if (Input.GetKeyDown(KeyCode.F1) || contl_menuPressed_once | r_triggerkey_pressed)
	    {
			// The page is copied before the tests so that only one branch runs per press. Testing
			// HELP_SCREEN_aktiv directly would let -1→2 fall through into 2→3 and so on. The cycle
			// is -1 (hidden) → 2 → 3 → 4 → -1, and 0 also jumps to 2.
			int help_page = HELP_SCREEN_aktiv;
			if (help_page == (-1)) {
				HELP_SCREEN_aktiv = 2;
				HELP_SCREEN_MESHRENDERER.material.mainTexture = HELP_SCREEN_TEX_PAGE3;
				HELP_SCREEN.SetActive (true);
			}
			if (help_page == 0) {
				HELP_SCREEN_aktiv = 2;
				HELP_SCREEN_MESHRENDERER.material.mainTexture = HELP_SCREEN_TEX_PAGE3;
			}
			if (help_page == 2) {
				HELP_SCREEN_aktiv = 3;
				HELP_SCREEN_MESHRENDERER.material.mainTexture = HELP_SCREEN_TEX_PAGE4;
			}
			if (help_page == 3) {
				HELP_SCREEN_aktiv = 4;
				HELP_SCREEN_MESHRENDERER.material.mainTexture = HELP_SCREEN_TEX_PAGE5;
			}
			if (help_page == 4) {
				HELP_SCREEN_aktiv = -1;
				HELP_SCREEN.SetActive (false);
			}
	    }


		// Screenshot
		// https://docs.unity3d.com/ScriptReference/ScreenCapture.CaptureScreenshot.html

		if (Input.GetKeyDown(KeyCode.F10)) {
				// The timestamp goes through PlayerPrefs and is read back to build the file name,
				// for example UNIVTN_screenshot_<yyyy-MM-dd_HH-mm-ss>.png.
				PlayerPrefs.SetString ("date_time", System.DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss"));
				ScreenCapture.CaptureScreenshot("UNIVTN_screenshot_" + PlayerPrefs.GetString("date_time") + ".png");
		}

		// Spielerposition

		float VORWAERTS;
		if (TN_Menu.VR_Mode) {
			VORWAERTS = 0f;
		} else {
			VORWAERTS = 0.15f * Input.GetAxis("Vertical");
		}

		Vector3 bewegung_total_aktuell;
        bewegung_total_aktuell.x = 0f;
        bewegung_total_aktuell.y = 0f;
        bewegung_total_aktuell.z = 0f;

        // The step length scales with deltaTime, so walking speed does not depend on frame rate;
        // forward moves 0.15·axis·speed units per second.
        bewegung_total_aktuell += (blickrichtung * VORWAERTS * speed * Time.deltaTime);

		bewegung_total_aktuell += (blickrichtung_rechts * RIGHTSTRAFE * Time.deltaTime);

		MY_CAM.transform.position += bewegung_total_aktuell;


	    // current_map_rotation

	    if (Input.GetAxis ("XboxDPadX") > 0.5f) {
			current_map_rotation += (60f * Time.deltaTime);
	    }
		if (Input.GetAxis ("XboxDPadX") < -0.5f) {
			current_map_rotation -= (60f * Time.deltaTime);
		}
		if (Input.GetKey("e")) {
			current_map_rotation += (60f * Time.deltaTime);
		}
		if (Input.GetKey("q")) {
			current_map_rotation -= (60f * Time.deltaTime);
		}
		// Map rotation wraps into 0..360 the same way head yaw does. The D-pad and the Q/E keys
		// turn the preview at 60 degrees per second.
		if	(current_map_rotation > 360f) {
			current_map_rotation -= 360f;
		}
		if	(current_map_rotation < 0f) {
			current_map_rotation += 360f;
		}
		GO_preview.transform.rotation = Quaternion.Euler(0f, current_map_rotation, 0f);


	    // nextmission

		if (space_pressed)
	    {
			// Steps forward and skips missions whose MISS_AVAIL entry is 0. The loop stops when it
			// comes back to the start index, so it ends even if no other mission is available.
			old_NMIS = current_mission;
			current_mission++;
			if (current_mission >= NUMBEROFMISSIONS) {
					current_mission = 0;
			}
			while (MISS_AVAIL[current_mission] == 0 && current_mission != old_NMIS) {
				current_mission++;
				if (current_mission >= NUMBEROFMISSIONS) {
					current_mission = 0;
				}
			}
	    }
    
		if (backspace_pressed)
	    {
			// Stepping back wraps from below 0 to index 55, then skips unavailable missions the
			// same way.
			old_NMIS = current_mission;
			current_mission--;
			if (current_mission < 0) {
					current_mission = 55;
			}
			while (MISS_AVAIL[current_mission] == 0 && current_mission != old_NMIS) {
				current_mission--;
				if (current_mission < 0) {
					current_mission = 55;
				}
			}
	    }
		

		// neue Mission 

		if (space_pressed | backspace_pressed | event_refresh_map) {
			// event_refresh_map is set by the settings panel late in the previous frame, so a
			// requested rebuild takes effect here one frame later.
			event_refresh_map = false;

			string currentmap = "DATA/";
			TN_Menu.MISSION = ALL_MISSIONS[current_mission];

			float my_debug_map_max_high = -10000f; // Map Terrain debugging
			float my_debug_map_min_high =  10000f; // die 512 m grid

			// The first file is the mission itself. Its chunks give the name of the terrain file,
			// the sky, weather and gravity, and two positions; parse_res must run before
			// find_chunkid can return a valid chunk.
			using (BinaryReader fssr = new BinaryReader(File.Open(ALL_MISSIONS [current_mission], FileMode.Open, FileAccess.Read)))
			{
				map = new byte[fssr.BaseStream.Length];
				fssr.Read(map, 0, (int)fssr.BaseStream.Length);
				parse_res(ref map);


				// Reads a zero-terminated byte string and appends each byte as a char to "DATA/".
				// The result is uppercased to form the path that the second file is opened from.
				index = idx_adr[find_chunkid(170)];
				for (i = 0; map[index + i] != 0; i++) {
					currentmap = currentmap + ((char)map[index + i]).ToString();
				}
				currentmap = currentmap.ToUpper ();

				index = idx_adr[find_chunkid(178)];
				
				// Subtracts 48 from the byte, so a byte of 51 gives sky 3. If the byte after it is
				// not 46, the sky falls back to 5.
				current_sky = map[index + 3] - 48;
				if (map[index + 4] != 46) {
					current_sky = 5;
				}

				Weather_Mode = read_short((index + 39), ref map);

				Gravity = read_fixed((index + 21), ref map);

				index = idx_adr[find_chunkid(176)];
				
				// Both points are mapped as 6·(256 + value); a fixed-point value of 0 lands at
				// 1536. The pickup point is read 248 bytes after the drop point.
				MISS_droppoint.x = 6f * (256f + read_fixed((index), ref map));
				MISS_droppoint.y = 6f * (256f + read_fixed((index + 4), ref map));
				
				MISS_pickup.x = 6f * (256f + read_fixed((index + 248), ref map));
				MISS_pickup.y = 6f * (256f + read_fixed((index + 248 + 4), ref map));


			}

			// The buffer `map` is reused for the terrain file, so any offsets read from the
			// mission file are no longer valid after this.
			using (BinaryReader fssr = new BinaryReader(File.Open(currentmap, FileMode.Open, FileAccess.Read)))
			{
				map = new byte[fssr.BaseStream.Length];
				fssr.Read(map, 0, (int)fssr.BaseStream.Length);
				parse_res(ref map);
				

				// The planet number is taken from a byte 27 bytes into the chunk with the same
				// minus-48 step; it later picks the texture set and the planet label.
				index = idx_adr[find_chunkid(80)] + 20;
				current_planet = map[index + 7] - 48;


				// The terrain grid is 513×513 cells of 3 bytes each. Byte 1 carries the low four
				// height bits in its top nibble, and byte 2 carries seven more height bits plus a
				// sign bit.
				terrain_hires_offset = idx_adr[find_chunkid(86)]; // 513 * 513 * 3

				// Samples every fourth cell (0,4,…,512), which gives 129×129 heights for the
				// preview mesh, and also tracks the minimum and maximum height.
				for (j = 0; j < 513; j = j + 4) {
					for (i = 0; i < 513; i = i + 4) {						
						
						index = terrain_hires_offset + 3 * (i + 513 * j);

						t2 = map[index + 1];
						t3 = map[index + 2];
						// The height is a signed 12-bit value in quarter units. For example, t2=48
						// and t3=1 give (3 + 16)·0.25 = 4.75. With the sign bit set, t2=240 and
						// t3=255 give (−2048 + 15 + 2032)·0.25 = −0.25.
						if ((t3 & 128) == 128) {
							// negativer Wert
							map_high = 0.25f * (-2048 + (t2 >> 4) + ((t3 & 127) << 4));
						} else {
							map_high = 0.25f * ((t2 >> 4) + ((t3 & 127) << 4));
						}

						if (map_high > my_debug_map_max_high) {
							my_debug_map_max_high = map_high;
						}
						if (map_high < my_debug_map_min_high) {
							my_debug_map_min_high = map_high;
						}

						// Flips rows so that file row j lands at mesh row 128 − j/4; for example
						// i=8, j=4 stores into index 2 + 129·127.
						t1 = (i >> 2) + 129 * (128 - (j >> 2));
						terrain_high[t1] = map_high;
					}
				}

				// Shadow light Parameter

				float shadow_sun_z = TN_Menu.Calculate_Shadows_Sun_z;

				// Turns the sun's per-step height rise into a value between −1 and 1 (atan over a
				// 3-unit step, divided by π/2), the same scale used for the slope of each cell
				// below.
				float shadow_sun_winkel = (Mathf.Atan(shadow_sun_z / 3f) / (1.5707963f)) ;

				// Marks cases where the bluish pixels are darkened to 30% below: planet 4 without
				// computed shadows, or computed shadows with a sun angle of 0.
				bool shadow_unsichtbar = false;
				if (current_planet == 4 && !TN_Menu.Calculate_Shadows) {
					shadow_unsichtbar = true;
				}
				if (TN_Menu.Calculate_Shadows && TN_Menu.Calculate_Shadows_Sunangle == 0) {
					shadow_unsichtbar = true;
				}

				for (j = 0; j < 512; j++) {
					for (i = 0; i < 512; i++) {

						index = terrain_hires_offset + 3 * (i + 513 * j);
						
						t1 = map[index + 0];
						t2 = map[index + 1];
						t3 = map[index + 2];

						// The low six bits of byte 0 choose the colour within this planet's
						// texture block. The baked shade level comes from the top bit of byte 0
						// plus the low two bits of byte 1 (0..7), so brightness runs from 255 down
						// to 38.
						int tex = current_planet * MAX_OBJ_TEX_USED + (byte)(t1 & 63);

						map_shadow = (byte)(255 - 31 * ((t1 >> 7) + ((t2 & 3) << 1)));

						if (TN_Menu.Calculate_Shadows) {

							float my_high;
							float my_high_2;
							float my_phong;

							int my_visible;

							float my_shadow;
							float my_shadow_diff;

							my_visible = 1;
							// Ray marching runs only when the sun is more than 15 above the
							// horizon. A lower sun leaves my_visible at 1, so the cell is treated
							// as lit.
							if (TN_Menu.Calculate_Shadows_Sunangle > 15) {
								// Sonnenwinkel hoch genug

								t2 = map[index + 1];
								t3 = map[index + 2];
								if ((t3 & 128) == 128) {
									// negativer Wert
									map_high = 0.25f * (-2048 + (t2 >> 4) + ((t3 & 127) << 4));
								} else {
									map_high = 0.25f * ((t2 >> 4) + ((t3 & 127) << 4));
								}

								my_high = map_high;

								i_2 = i;
								j_2 = j;
								int my_finish = 0;
								// Steps from the cell toward the sun by (Sun_x, Sun_y) and raises
								// the ray by Sun_z each step. The cell is shadowed as soon as the
								// terrain rises above the ray. Marching stops at the grid edge or
								// once the ray is above the highest sampled height.
								while (my_visible == 1 && my_finish == 0) {

									i_2 = i_2 + TN_Menu.Calculate_Shadows_Sun_x;	
									j_2 = j_2 + TN_Menu.Calculate_Shadows_Sun_y;

									my_high = my_high + shadow_sun_z;

									if (i_2 <= 0 || i_2 >= 512) {
										my_finish = 1;
									} else if (j_2 <= 0 || j_2 >= 512) {
										my_finish = 1;
									} else if (my_high > my_debug_map_max_high) {
										my_finish = 1;
									} else {

										index = terrain_hires_offset + 3 * (i_2 + 513 * j_2);
										
										t2 = map[index + 1];
										t3 = map[index + 2];
										if ((t3 & 128) == 128) {
											// negativer Wert
											map_high = 0.25f * (-2048 + (t2 >> 4) + ((t3 & 127) << 4));
										} else {
											map_high = 0.25f * ((t2 >> 4) + ((t3 & 127) << 4));
										}
											
										if (my_high < map_high) {
											my_visible = 0;
										}
									}

								}
							}

							index = terrain_hires_offset + 3 * (i + 513 * j);

							t2 = map[index + 1];
							t3 = map[index + 2];
							if ((t3 & 128) == 128) {
								// negativer Wert
								map_high = 0.25f * (-2048 + (t2 >> 4) + ((t3 & 127) << 4));
							} else {
								map_high = 0.25f * ((t2 >> 4) + ((t3 & 127) << 4));
							}

							my_high = map_high;
							
							// The slope is measured against the neighbouring cell one step toward
							// the sun, using the same atan scaling as the sun angle.
							index = terrain_hires_offset + 3 * ((i + TN_Menu.Calculate_Shadows_Sun_x) + 513 * (j + TN_Menu.Calculate_Shadows_Sun_y));
										
							t2 = map[index + 1];
							t3 = map[index + 2];
							if ((t3 & 128) == 128) {
								// negativer Wert
								map_high = 0.25f * (-2048 + (t2 >> 4) + ((t3 & 127) << 4));
							} else {
								map_high = 0.25f * ((t2 >> 4) + ((t3 & 127) << 4));
							}

							my_high_2 = map_high;

							my_shadow = (Mathf.Atan((my_high - my_high_2) / 3f) / (1.5707963f)) ;
							my_shadow_diff = my_shadow - shadow_sun_winkel;


							// Shading is Phong_Factor·(1 + slope − sun angle), clamped to 0..255.
							// Then the light or the shadow factor is applied on top of the ambient
							// offset, and the result is clamped again to fit a byte.
							my_phong = (TN_Menu.Calculate_Shadows_Phong_Factor + TN_Menu.Calculate_Shadows_Phong_Factor * 1f * my_shadow_diff);

							if (my_phong < 0f) {
								my_phong = 0;
							}
							if (my_phong > 255f) {
								my_phong = 255;
							}
														
							if (my_visible == 1) {
								my_phong = TN_Menu.Calculate_Shadows_Ambient_Offset  +  my_phong * TN_Menu.Calculate_Shadows_Light_Factor;
							} else {
								my_phong = TN_Menu.Calculate_Shadows_Ambient_Offset +  my_phong * TN_Menu.Calculate_Shadows_Shadow_Factor;
							}

							if (my_phong < 0f) {
								my_phong = 0;
							}
							if (my_phong > 255f) {
								my_phong = 255f;
							}

							map_shadow = (byte)my_phong;

						}

						// Multiplies each colour channel by the shade and shifts right by 8; shade
						// 255 and red 200 give 51000 >> 8 = 199. Rows are written flipped (511 −
						// j) to match texture orientation.
						TEX_preview_orig [i + 512 * (511 - j)].r = (byte)(map_shadow * texplanetG[tex].r >> 8);
						TEX_preview_orig [i + 512 * (511 - j)].g = (byte)(map_shadow * texplanetG[tex].g >> 8);
						TEX_preview_orig [i + 512 * (511 - j)].b = (byte)(map_shadow * texplanetG[tex].b >> 8);

						if (shadow_unsichtbar) {
							if (texplanetG[tex].r < texplanetG [tex].b && texplanetG [tex].g < texplanetG [tex].b) {
								TEX_preview_orig[i + 512 * (511 - j)].r = (byte) ((TEX_preview_orig[i + 512 * (511 - j)].r) * 0.3f);
								TEX_preview_orig[i + 512 * (511 - j)].g = (byte) ((TEX_preview_orig[i + 512 * (511 - j)].g) * 0.3f);
								TEX_preview_orig[i + 512 * (511 - j)].b = (byte) ((TEX_preview_orig[i + 512 * (511 - j)].b) * 0.3f);
							} 
						}

					}
				}

				// Apply(true) uploads the texture and rebuilds its mipmaps, so the preview stays
				// correct at a distance.
				TEX_preview.SetPixels32(TEX_preview_orig);
				TEX_preview.Apply(true);

				// Höhenwert

				for (j = 0; j < 129; j++) {
					for (i = 0; i < 129; i++) {
						t1 = i + 129 * (j );
						// Mesh heights are relative to the lowest sampled point, scaled by 1/2048,
						// so the lowest vertex sits at y = 0.
						VX_preview[t1].y = (terrain_high [t1] - my_debug_map_min_high)/(2048f);
					}
				}
				ME_preview.vertices = VX_preview;

				

				// Country / mission type + planet / Time / Weather

				TEX_text.SetPixels32(TEX_text_orig);

				jprint_border(2,  0,  8, MISSION_TYPE[current_mission], new Color(0.9f, 0.9f, 0.9f), new Color(0.3f, 0.3f, 0.3f));
				if (TN_Menu.Calculate_Shadows) {
					// With computed shadows the planet label comes from the second block of five
					// labels.
					jprint_border(2, 28,  7, planet_text[current_planet + 5], new Color(0.7f, 0.7f, 0.9f), new Color(0.15f, 0.15f, 0.3f));
				} else {
					jprint_border(2, 28,  7, planet_text[current_planet], new Color(0.7f, 0.7f, 0.9f), new Color(0.15f, 0.15f, 0.3f));
				}

				// Only the low two bits of Weather_Mode choose the text (0..3). A forced weather
				// setting of 1..3 overrides this with entries 3..5.
				int switch_mode = Weather_Mode & 3; // Floodlights + Weather

				// Force Weather
				if (TN_Menu.Force_Weather == 1) {
					switch_mode = 3;
				}
				if (TN_Menu.Force_Weather == 2) {
					switch_mode = 4;
				}
				if (TN_Menu.Force_Weather == 3) {
					switch_mode = 5;
				}

				jprint_border(3, 45, 7, weather_text[switch_mode], new Color(0.9f, 0.9f, 0.7f), new Color(0.3f, 0.3f, 0.15f));
			}


			// TEX_text was reset from its original copy before printing, so old mission text does
			// not pile up between refreshes.
			TEX_text.Apply (true);

		}
		
		
	    

		//   VR Contoller

		if (TN_Menu.controller_left != null) {
			if (TN_Menu.controller_left.activeSelf)  {
				TN_Menu.contr_left = true;
			} else {
				TN_Menu.contr_left = false;
			}
		}
		if (TN_Menu.controller_right != null) {
			if (TN_Menu.controller_right.activeSelf)  {
				TN_Menu.contr_right = true;
			} else {
				TN_Menu.contr_right = false;
			}
		}

		// The gamepad scheme is active only while neither VR controller is active.
		if (TN_Menu.contr_left == false && TN_Menu.contr_right == false) {
			TN_Menu.xbox_contr = true;
		} else {
			TN_Menu.xbox_contr = false;
		}

		// Keeps the previous button states so that each *_once flag is true only on the frame a
		// button goes down. Other code reads these flags in the next frame.
		if (TN_Menu.contr_left) {
			contl_pos = TN_Menu.controller_left.transform.position;			
			contl_gripped_last = contl_gripped;
			contl_menuPressed_last = contl_menuPressed;
			contl_padPressed_last = contl_padPressed;
			contl_triggerPressed_last = contl_triggerPressed;			
			contl_gripped = TN_Menu.VR_contr_left.gripped;
			contl_triggerPressed = TN_Menu.VR_contr_left.triggerPressed;
			contl_menuPressed = TN_Menu.VR_contr_left.menuPressed;
			contl_padPressed = TN_Menu.VR_contr_left.padPressed;
			contl_gripped_once = false;
			if (contl_gripped && !contl_gripped_last) { 
				contl_gripped_once = true;
			}
			contl_menuPressed_once = false;
			if (contl_menuPressed && !contl_menuPressed_last) { 
				contl_menuPressed_once = true;
			}
			contl_padPressed_once = false;
			if (contl_padPressed && !contl_padPressed_last) { 
				contl_padPressed_once = true;
			}
			contl_triggerPressed_once = false;
			if (contl_triggerPressed && !contl_triggerPressed_last) { 
				contl_triggerPressed_once = true;
			}
		}

		if (TN_Menu.contr_right) {
			contr_pos = TN_Menu.controller_right.transform.position;
			contr_gripped_last = contr_gripped;
			contr_menuPressed_last = contr_menuPressed;
			contr_padPressed_last = contr_padPressed;
			contr_triggerPressed_last = contr_triggerPressed;			
			contr_gripped = TN_Menu.VR_contr_right.gripped;
			contr_triggerPressed = TN_Menu.VR_contr_right.triggerPressed;
			contr_menuPressed = TN_Menu.VR_contr_right.menuPressed;
			contr_padPressed = TN_Menu.VR_contr_right.padPressed;
			contr_gripped_once = false;
			if (contr_gripped && !contr_gripped_last) { 
				contr_gripped_once = true;
			}
			contr_menuPressed_once = false;
			if (contr_menuPressed && !contr_menuPressed_last) { 
				contr_menuPressed_once = true;
			}
			contr_padPressed_once = false;
			if (contr_padPressed && !contr_padPressed_last) { 
				contr_padPressed_once = true;
			}
			contr_triggerPressed_once = false;
			if (contr_triggerPressed && !contr_triggerPressed_last) { 
				contr_triggerPressed_once = true;
			}
		}



		
		// -----------------  Debug minimap + Right laser -----------------

		Vector3 my_alpha = MY_CAM.transform.position;					
		Vector3 my_beta = MY_CAM.transform.TransformDirection (Vector3.forward);


		// The pointer ray starts at the desktop camera. The VR camera replaces it, and an active
		// right controller replaces both.
		if (TN_Menu.VR_Mode) {
			// VR Mode

			my_alpha = Camera.main.transform.position;					
			my_beta = Camera.main.transform.TransformDirection (Vector3.forward);

		}

		if (TN_Menu.contr_right) {

			my_alpha = TN_Menu.controller_right.transform.position;
			my_beta = TN_Menu.controller_right.transform.forward;

		}

		Vector3 my_cut;
		my_cut.x = 0f;
		my_cut.y = 0f;
		my_cut.z = 0f;
		float my_cut_f = 1f;
		int my_ok = 0;
		int my_ok_2 = 0;

		Vector2 my_tex_pos = new Vector2 (0f, 0f);
		Vector2 my_tex_pos_2 = new Vector2 (0f, 0f);

		// The ray is tested first against the plane x = −1 (panel A). Texture u is 0.5 + z and v
		// is y − 1, so the panel covers z in −0.5..0.5 and y in 1..2. For example, origin
		// (0,1.5,0) with direction (−1,0,0) gives f=1, hit (−1,1.5,0) and uv (0.5,0.5).
		if (my_beta.x < 0f) {
			my_cut.x = -1f;  // X-Wert
			if (my_beta.x == 0f) {
				my_beta.x = 0.000001f;
			}
			my_cut_f = (my_cut.x - my_alpha.x) / my_beta.x;				
			my_cut.y = my_alpha.y + my_cut_f * my_beta.y;
			my_cut.z = my_alpha.z + my_cut_f * my_beta.z;
			my_tex_pos.x = 0.5f + my_alpha.z + my_cut_f * my_beta.z;
			my_tex_pos.y = -1f + my_alpha.y + my_cut_f * my_beta.y;
			my_ok = 1;
			if (my_tex_pos.x < 0f) {
				my_ok = 0;
			}
			if (my_tex_pos.x > 1f) {
				my_ok = 0;
			}
			if (my_tex_pos.y < 0f) {
				my_ok = 0;
			}
			if (my_tex_pos.y > 1f) {
				my_ok = 0;
			}
		}

		// Only if panel A was missed is the plane z = −1 (panel B) tried, with u = 0.5 − x and v =
		// y − 1.
		if (my_beta.z < 0f && my_ok == 0) {
			my_cut.z = -1f;  // Z-Wert
			if (my_beta.z == 0f) {
				my_beta.z = 0.000001f;
			}
			my_cut_f = (my_cut.z - my_alpha.z) / my_beta.z;				
			my_cut.y = my_alpha.y + my_cut_f * my_beta.y;
			my_cut.x = my_alpha.x + my_cut_f * my_beta.x;
			my_tex_pos_2.x = 0.5f - (my_alpha.x + my_cut_f * my_beta.x);
			my_tex_pos_2.y = -1f + my_alpha.y + my_cut_f * my_beta.y;
			my_ok_2 = 1;
			if (my_tex_pos_2.x < 0f) {
				my_ok_2 = 0;
			}
			if (my_tex_pos_2.x > 1f) {
				my_ok_2 = 0;
			}
			if (my_tex_pos_2.y < 0f) {
				my_ok_2 = 0;
			}
			if (my_tex_pos_2.y > 1f) {
				my_ok_2 = 0;
			}
		}


		// Each panel is reset from its original pixels every frame, so the cursor and labels are
		// redrawn from scratch.
		TEX_debugtext_B.SetPixels32(TEX_debugtext_B_orig);
		Color gelb;
		gelb.r = 0.5f;
		gelb.g = 0.5f;
		gelb.b = 0.7f;
		gelb.a = 1f;

		if (my_ok_2 == 1) {

			// Converts the hit point to pixels on a 512-pixel panel and draws a five-pixel plus
			// sign as the cursor.
			i_2 = (int) (my_tex_pos_2.x * 512);
			j_2 = (int) (my_tex_pos_2.y * 512);

			TEX_debugtext_B.SetPixel (i_2-2, j_2, gelb);
			TEX_debugtext_B.SetPixel (i_2-1, j_2, gelb);
			TEX_debugtext_B.SetPixel (i_2, j_2, gelb);
			TEX_debugtext_B.SetPixel (i_2+1, j_2, gelb);
			TEX_debugtext_B.SetPixel (i_2+2, j_2, gelb);

			TEX_debugtext_B.SetPixel (i_2, j_2-2, gelb);
			TEX_debugtext_B.SetPixel (i_2, j_2-1, gelb);
			TEX_debugtext_B.SetPixel (i_2, j_2+1, gelb);
			TEX_debugtext_B.SetPixel (i_2, j_2+2, gelb);

			if (enter_pressed) {

				// Rows below pixel 476 count as settings rows: row = (512 − y − 34)/30, clamped to
				// 0..15. A hit at y=400 gives (112 − 34)/30 = 2. Clicking at 476 or above, the
				// header area, applies pending changes.
				if (j_2 < 476) {
					j_2 = 512 - j_2;
					j_2 -= 34;
					j_2 /= 30;
					if (j_2 < 0 ) {
						j_2 = 0;
					}
					if (j_2 > 15) {
						j_2 = 15;
					}
					// Each click advances the value and wraps to 0 after its maximum.
					RSB_SETTINGS_VALUE[j_2]++;
					if (RSB_SETTINGS_VALUE[j_2] > RSB_SETTINGS_MAX_VALUE[j_2]) {
						RSB_SETTINGS_VALUE[j_2] = 0;
					}
					Update_Settings (0);
					// Rows 0..3 change the terrain build, so a rebuild is marked as pending and
					// shown as a prompt until the header is clicked.
					if (j_2 == 0 || j_2 == 1 || j_2 == 2 || j_2 == 3) {
						RSB_SETTINGS_NEED_UPDATE = true;
						RSB_UPDATE_PHYS_PARAMETER ();
					}
				} else {
					// Setting event_refresh_map makes the mission block at the top of the next
					// Update reload and redraw the map.
					if (RSB_SETTINGS_NEED_UPDATE) {
						event_refresh_map = true;
						RSB_SETTINGS_NEED_UPDATE = false;
					}
				}
			}

		} 

		jprint_border_debugB_pal (88, 0, 5, "Scenary Builder", new Color (0.4f, 0.4f, 0.7f));

		if (RSB_SETTINGS_NEED_UPDATE) {
			jprint_border_debugB (470, 0, 1, "click to", Color.yellow, Color.black);
			jprint_border_debugB (472, 8, 1, "rebuild", Color.yellow, Color.black);
		}

		// Labels are drawn at 42 + 30·i from the top, the same 30-pixel row spacing the click
		// mapping uses.
		for (i = 0; i < 16; i++) {
			jprint_border_debugB(272, 42 + (i * 30), 6, RSB_VALUES_SET_SET[i][RSB_SETTINGS_VALUE[i]], new Color(1f, 1f, 1f), new Color(0f, 0f, 0f));
		}

		TEX_debugtext_B.Apply (true);
		


		TEX_debugtext_A.SetPixels32(TEX_debugtext_A_orig);

		Color gelbb;
		gelbb.r = 0.7f;
		gelbb.g = 0.7f;
		gelbb.b = 0.5f;
		gelbb.a = 1f;

		if (my_ok == 1) {

			i_2 = (int) (my_tex_pos.x * 512);
			j_2 = (int) (my_tex_pos.y * 512);

			TEX_debugtext_A.SetPixel (i_2-2, j_2, gelbb);
			TEX_debugtext_A.SetPixel (i_2-1, j_2, gelbb);
			TEX_debugtext_A.SetPixel (i_2, j_2, gelbb);
			TEX_debugtext_A.SetPixel (i_2+1, j_2, gelbb);
			TEX_debugtext_A.SetPixel (i_2+2, j_2, gelbb);

			TEX_debugtext_A.SetPixel (i_2, j_2-2, gelbb);
			TEX_debugtext_A.SetPixel (i_2, j_2-1, gelbb);
			TEX_debugtext_A.SetPixel (i_2, j_2+1, gelbb);
			TEX_debugtext_A.SetPixel (i_2, j_2+2, gelbb);

			if (enter_pressed) {
				if (j_2 < 476) {
					j_2 = 512 - j_2;
					j_2 -= 34;
					j_2 /= 30;
					if (j_2 < 0 ) {
						j_2 = 0;
					}
					if (j_2 > 15) {
						j_2 = 15;
					}
					GAME_SETTINGS_VALUE[j_2]++;
					if (GAME_SETTINGS_VALUE[j_2] > GAME_SETTINGS_MAX_VALUE[j_2]) {
						GAME_SETTINGS_VALUE[j_2] = 0;
					}
					Update_Settings (1);
					// Only rows 8 and 9 are held back until a header click, which then calls
					// Set_Display_Mode; other game settings take effect through Update_Settings
					// straight away.
					if (j_2 == 8 || j_2 == 9) {
						DISPLAY_SETTINGS_NEED_UPDATE = true;
					}
				} else {
					if (DISPLAY_SETTINGS_NEED_UPDATE) {
						Set_Display_Mode ();
						DISPLAY_SETTINGS_NEED_UPDATE = false;
					}
				}
			}

		} 

		jprint_border_debugA_pal (80, 0, 5, "UNIVTN Settings", new Color (0.5f, 0.5f, 0.5f));
		jprint_border_debugA (484, 0, 1, "V" + TN_Menu.TNVR_VERSION_MAJOR + "." + TN_Menu.TNVR_VERSION_MINOR.ToString("D2"), Color.grey, Color.black);

		if (DISPLAY_SETTINGS_NEED_UPDATE) {
			jprint_border_debugA (0, 0, 1, "click to apply", Color.yellow, Color.black);
			jprint_border_debugA (0, 8, 1, "display settings ", Color.yellow, Color.black);
		}
			
		for (i = 0; i < 16; i++) {
			jprint_border_debugA(272, 42 + (i * 30), 6, GAME_VALUES_SET_SET[i][GAME_SETTINGS_VALUE[i]], new Color(1f, 1f, 1f), new Color(0f, 0f, 0f));
		}

		jprint_border_debugA (368, 312, 6, "cur: " + Screen.currentResolution.ToString (), new Color (0.5f, 0.5f, 0.5f), new Color (0f, 0f, 0f));

		if (TN_Menu.VR_Mode) {
			jprint_border_debugA (142, 222, 6, "HMD Height: " + Camera.main.transform.position.y.ToString ("f2"), new Color (0.5f, 0.5f, 0.5f), new Color (0f, 0f, 0f));
		}

		if (NUMBEROFMUSIC_AVAIL == 0) {
			jprint_border_debugA (374, 42, 6, "No music files found!", new Color (0.6f, 0.2f, 0.2f), new Color (0f, 0f, 0f));
		} else if (NUMBEROFMUSIC_AVAIL != NUMBEROFMUSIC) {
			jprint_border_debugA (328, 42, 6, "Only " + NUMBEROFMUSIC_AVAIL.ToString() + " of " + NUMBEROFMUSIC + " music files found!" , new Color (0.6f, 0.6f, 0.2f), new Color (0f, 0f, 0f));
		}

		// FPS

		if (TN_Menu.FPS_DEBUG_ANZEIGE) {
			// Averages 1/deltaTime over 30 frames and truncates to one decimal place; a sum of
			// 1805 gives 601 / 10 = 60.1.
			fps_add += 1f / Time.deltaTime;
			fps_count++;
			if (fps_count == 30) {
				fps_last = (int) (fps_add / fps_count * 10f);
				fps_last = fps_last / 10f;
				fps_count = 0;
				fps_add = 0f;
			}
			jprint_border_debugA (464, 16, 6, "FPS: " + fps_last.ToString (), Color.white, Color.black);
		}

		TEX_debugtext_A.Apply (true);


		// ----------  SOUND ----------------

		TN_Menu.PLAY_RAIN = false;
		TN_Menu.PLAY_RAIN_FULL = false;

		// Both rain flags are cleared every frame and set again only while rain is allowed. Forced
		// weather 3, or unforced weather whose low bits equal 2, turns on rain.
		if (TN_Menu.PLAY_RAIN_ALLOWED > 0) {
			if (TN_Menu.Force_Weather == 3) {
				TN_Menu.PLAY_RAIN = true;
			}

			if (TN_Menu.Force_Weather == 0 && (Weather_Mode & 3) == 2) {
				TN_Menu.PLAY_RAIN = true;
			}

			if (TN_Menu.PLAY_RAIN_ALLOWED == 1 && RES_AVAIL[4] == 1) {
				TN_Menu.PLAY_RAIN_FULL = true;
			}
		}


		// ----- HMD Automatik -----
		if (GAME_SETTINGS_VALUE[6] == 4) {
			TN_Menu.hmd_offset = 0f;
		}
		if (GAME_SETTINGS_VALUE[6] == 0) {
			// Setting 0 adjusts automatically so the eye height becomes 1.8; a headset at 1.6
			// gives an offset of 0.2. Values 1..7 are fixed steps from +0.3 down to −0.3.
			TN_Menu.hmd_offset = 1.8f - Camera.main.transform.position.y;
		}
		if (GAME_SETTINGS_VALUE[6] == 1) {
			TN_Menu.hmd_offset = 0.3f;
		}
		if (GAME_SETTINGS_VALUE[6] == 2) {
			TN_Menu.hmd_offset = 0.2f;
		}
		if (GAME_SETTINGS_VALUE[6] == 3) {
			TN_Menu.hmd_offset = 0.1f;
		}
		if (GAME_SETTINGS_VALUE[6] == 5) {
			TN_Menu.hmd_offset = -0.1f;
		}
		if (GAME_SETTINGS_VALUE[6] == 6) {
			TN_Menu.hmd_offset = -0.2f;
		}
		if (GAME_SETTINGS_VALUE[6] == 7) {
			TN_Menu.hmd_offset = -0.3f;
		}
		// From here on blickrichtung holds the full camera forward, including tilt, so the help
		// screen follows the view. The flat vector is rebuilt at the top of the next frame.
		blickrichtung = Camera.main.transform.TransformDirection (Vector3.forward);	

		// --------------- HELP SCREEN --------------

		Vector3 help_screen_pos;
		if (TN_Menu.VR_Mode) {
			// The help screen floats 0.75 units ahead and 0.2 below eye level in VR, or 0.6 ahead
			// on the desktop, facing along the view.
			help_screen_pos = Camera.main.transform.position + 0.75f * blickrichtung;
			help_screen_pos.y -= 0.2f;
		} else {
			help_screen_pos = Camera.main.transform.position + 0.6f * blickrichtung;
		}
			
		HELP_SCREEN.transform.position = help_screen_pos;
		HELP_SCREEN.transform.forward = blickrichtung;

		// --------------- LASERPOINTER --------------

		if ( (my_ok_2 == 1 || my_ok == 1) && HELP_SCREEN_aktiv < 1) {

			// The beam is drawn only while a panel is hit and the help screen is hidden (−1 or 0).
			// Without a right controller, the beam starts slightly right of and below the camera,
			// so it stays visible instead of being seen end-on.
			if (TN_Menu.contr_right == false) {
				if (TN_Menu.VR_Mode) {
					my_alpha = Camera.main.transform.position + 0.3f * Camera.main.transform.right - 0.5f * Camera.main.transform.up;		
				} else {
					my_alpha = Camera.main.transform.position + 0.1f * Camera.main.transform.right - 0.1f * Camera.main.transform.up;		
				}
			}
			my_beta = (my_cut - my_alpha);
			float my_len = my_beta.magnitude;
			Vector3 my_norm = my_beta / my_len;

			// Two counters scroll the texture, and a sine term makes it wobble. The v range grows
			// by 25 per unit of beam length, so the texture keeps a steady density along the beam.
			uv_shift_laser_pointer -= 0.01f;
			uv_shift_laser_pointerB += 0.0042f;
			float my_sinus = 0.53f * Mathf.Sin (uv_shift_laser_pointer);

			float my_uva_x = uv_shift_laser_pointerB * 0.17f + 0.5f * my_sinus;
			float my_uva_y = 0f;
			
			float my_uvb_x = my_uva_x;
			float my_uvb_y = 0f + 25f * my_len;
						
			// Fills two UVs for each corner from 0 to laser_pointer_ecken inclusive, so
			// UV_laser_pointer needs 2·(laser_pointer_ecken + 1) entries. Twice the origin
			// coordinate along the hit panel's axis is added to the UVs.
			for (i = 0; i <= laser_pointer_ecken; i++) {
				float my_uvfak = ((float)i / (float)laser_pointer_ecken);
				
				if (my_ok_2 == 1) {
					UV_laser_pointer [i * 2].x = (2 * my_alpha.x) + my_uvfak + my_uva_x;
					UV_laser_pointer [i * 2 + 1].x = (2 * my_alpha.x) + my_uvfak + my_uvb_x;
				
					UV_laser_pointer [i * 2].y = (2 * my_alpha.z) + my_uva_y + 1.42f * (my_sinus * my_sinus);
					UV_laser_pointer [i * 2 + 1].y = (2 * my_alpha.z) + my_uvb_y + 1.42f * (my_sinus * my_sinus);
				} else {
					UV_laser_pointer [i * 2].x =  (2 * my_alpha.z) + my_uvfak + my_uva_x;
					UV_laser_pointer [i * 2 + 1].x = (2 * my_alpha.z) + my_uvfak + my_uvb_x;
					UV_laser_pointer [i * 2].y = (2 * my_alpha.x) + my_uva_y + 1.42f * (my_sinus * my_sinus);
					UV_laser_pointer [i * 2 + 1].y = (2 * my_alpha.x) + my_uvb_y + 1.42f * (my_sinus * my_sinus);
				}
			}
			ME_laser_pointer.uv = UV_laser_pointer;
			MF_laser_pointer.mesh = ME_laser_pointer;
			// The beam mesh is stretched along z to the distance to the hit point and aimed along
			// the normalized direction.
			GO_laser_pointer.transform.localScale = new Vector3 (1f, 1f, my_len);
			GO_laser_pointer.transform.position = my_alpha;
			GO_laser_pointer.transform.forward = my_norm;
				
				
			GO_laser_pointer.SetActive (true);

        } else {
			GO_laser_pointer.SetActive(false);
		}


	}
}
