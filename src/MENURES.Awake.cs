/*
 * Sets up the menu scene in one Awake pass. It adds the last mission's counters to the running
 * totals in UNIVTNStatistics.uts and rewrites that file. It applies the setting defaults and then
 * any overrides from UNIVTNSettings.uts, probes which data, planet, sky, map, mission and music
 * files exist, and on first startup writes a log of what is missing. When at least one file set is
 * complete, it parses the chosen mission, its terrain and the base, font and sound resources. From
 * them it builds the title, text, settings, statistics, floor, pointer, terrain preview and
 * help-screen objects, then starts the first music track. Buffers such as ressky, map, resplanet
 * and HELP_SCREEN_TEX_ORIG are reused from step to step, each parse_res call comes before the
 * chunk lookups that read its buffer, and the VR check, camera pose and controller flags are set
 * last whether or not data was found.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.XR;

public partial class MENURES : MonoBehaviour
{
    void Awake()
    {
        // Seconds since the mission started, truncated toward zero after subtracting 0.999.
        // Example: realtimeSinceStartup 120.5 and MissionStartTime 10.0 give 109.501, which is
        // stored as 109.
        TN_Menu.PlaytimeInSec = (int)(Time.realtimeSinceStartup - TN_Menu.MissionStartTime - 0.999f);
        // Truncation already turns gaps of 0 to 1.999 s into 0. A negative value only appears when
        // MissionStartTime lies ahead of realtimeSinceStartup, and it is clamped so no negative
        // time is added to the total further down.
        if (TN_Menu.PlaytimeInSec < 0) TN_Menu.PlaytimeInSec = 0;

        int i, j, c, tx, ty, cx, ch, cw, ix, jx;
        int count = 0;
        int adr_orig = 0;
        int idx, sum_g, sum_b, chunkid_planetendung, tmpplanetenanzahl;
        int tm, tt, charxoff_ofs, glyph_bitmap_ofs, tsx, tsy, tadro, tc, tay, tax, taw;
        string terrain_file;
        Color32 tcol;
        bool boo0;
        int id;
        int startar, startch, oy, sum_r;

        // When the file is absent, nothing is read, so the additions further down start from
        // whatever the TN_Menu total fields already hold.
        if (System.IO.File.Exists("UNIVTNStatistics.uts"))
        {
            using (BinaryReader STATS_file = new BinaryReader(File.Open("UNIVTNStatistics.uts", FileMode.Open, FileAccess.Read)))
            {
                // The whole file is read into ressky, which the settings reader reuses later. The
                // parse below needs at least 72 bytes: the 8-byte header plus sixteen 4-byte
                // counters.
                ressky = new byte[STATS_file.BaseStream.Length];
                STATS_file.Read(ressky, 0, (int)STATS_file.BaseStream.Length);
                // The first 8 bytes are the header written further down as eight chars below 128.
                // The default UTF-8 BinaryWriter emits one byte per such char, so the counters
                // start at offset 8.
                int STATS_pos = 8;
                // Assembles a little-endian 32-bit value. Example: bytes 16, 39, 0, 0 give 16 + 39
                // * 256 = 10000. In the default unchecked context a high byte of 128 or more
                // wraps, so the result equals the signed Int32 that BinaryWriter wrote.
                TN_Menu.Total_TreesDestroyed_Player = 
                    ressky[STATS_pos + 3] * 16777216 + 
                    ressky[STATS_pos + 2] * 65536 + 
                    ressky[STATS_pos + 1] * 256 + 
                    ressky[STATS_pos + 0];
                // Each counter advances 4 bytes. The read order must match the Write order further
                // down, field for field, or values land in the wrong totals.
                STATS_pos += 4;
                TN_Menu.Total_TreesDestroyed_Enemies =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Pirate =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Captain =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Hegemony_Scout =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Hegemony_Normal =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Hegemony_Heavy =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Hegemony_Clone =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Hegemony_Clone_Mk2 =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Hegemony_Clone_Mk3 =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Drones =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_Killed_Objects =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                // Total_PlaytimeInSec is the 13th counter, so it starts at byte 8 + 12 * 4 = 56.
                TN_Menu.Total_PlaytimeInSec =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_PlayerDeaths =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                TN_Menu.Total_MissionsWon =
                    ressky[STATS_pos + 3] * 16777216 +
                    ressky[STATS_pos + 2] * 65536 +
                    ressky[STATS_pos + 1] * 256 +
                    ressky[STATS_pos + 0];
                STATS_pos += 4;
                // The 16th and last counter starts at byte 68 and ends at 72, which is where the
                // minimum file length comes from.
                TN_Menu.Total_MissionsPlayed =
                  ressky[STATS_pos + 3] * 16777216 +
                  ressky[STATS_pos + 2] * 65536 +
                  ressky[STATS_pos + 1] * 256 +
                  ressky[STATS_pos + 0];
                STATS_pos += 4;
            }
        }

        // Each Total_ field now gets the last mission's counter added. The sum is the value read
        // from the file, if there was one, plus the mission just played.
        TN_Menu.Total_TreesDestroyed_Player += TN_Menu.TreesDestroyed_Player;
        TN_Menu.Total_TreesDestroyed_Enemies += TN_Menu.TreesDestroyed_Enemies;
        TN_Menu.Total_Killed_Pirate += TN_Menu.Killed_Pirate;
        TN_Menu.Total_Killed_Captain += TN_Menu.Killed_Captain;
        TN_Menu.Total_Killed_Hegemony_Scout += TN_Menu.Killed_Hegemony_Scout;
        TN_Menu.Total_Killed_Hegemony_Normal += TN_Menu.Killed_Hegemony_Normal;
        TN_Menu.Total_Killed_Hegemony_Heavy += TN_Menu.Killed_Hegemony_Heavy;
        TN_Menu.Total_Killed_Hegemony_Clone += TN_Menu.Killed_Hegemony_Clone;
        TN_Menu.Total_Killed_Hegemony_Clone_Mk2 += TN_Menu.Killed_Hegemony_Clone_Mk2;
        TN_Menu.Total_Killed_Hegemony_Clone_Mk3 += TN_Menu.Killed_Hegemony_Clone_Mk3;
        TN_Menu.Total_Killed_Drones += TN_Menu.Killed_Drones;
        TN_Menu.Total_Killed_Objects += TN_Menu.Killed_Objects;
        // PlaytimeInSec is the clamped value computed at the start of Awake.
        TN_Menu.Total_PlaytimeInSec += TN_Menu.PlaytimeInSec; 
        TN_Menu.Total_PlayerDeaths += TN_Menu.PlayerDeaths;
        TN_Menu.Total_MissionsWon += TN_Menu.MissionsWon;
        TN_Menu.Total_MissionsPlayed += TN_Menu.MissionsPlayed;

        // FileMode.Create replaces any existing file, so the totals are rewritten in full every
        // time this Awake runs, including when no file existed before.
        using (BinaryWriter STATS_file = new BinaryWriter(File.Open("UNIVTNStatistics.uts", FileMode.Create)))
        {
            // Eight header chars, each below 128, so each is written as one byte. Both the
            // statistics reader above and the settings reader skip exactly these 8 bytes.
            STATS_file.Write(Convert.ToChar(85));
            STATS_file.Write(Convert.ToChar(78));
            STATS_file.Write(Convert.ToChar(73));
            STATS_file.Write(Convert.ToChar(86));
            STATS_file.Write(Convert.ToChar(84));
            STATS_file.Write(Convert.ToChar(78));
            STATS_file.Write(Convert.ToChar(83));
            STATS_file.Write(Convert.ToChar(84));
            // BinaryWriter.Write(int) emits 4 little-endian bytes, which is the order the reader
            // above reassembles. The sixteen writes must stay in the same order as the sixteen
            // reads.
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_TreesDestroyed_Player));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_TreesDestroyed_Enemies));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Pirate));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Captain));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Hegemony_Scout));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Hegemony_Normal));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Hegemony_Heavy));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Hegemony_Clone));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Hegemony_Clone_Mk2));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Hegemony_Clone_Mk3));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Drones));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_Killed_Objects));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_PlaytimeInSec));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_PlayerDeaths));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_MissionsWon));
            STATS_file.Write(Convert.ToInt32(TN_Menu.Total_MissionsPlayed));
        }

        // Set Defaults for Sound- and Gamesettings
        for (i = 0; i < 16; i++)
        {
            // Defaults are copied first, so a settings file that lists only some indices still
            // leaves every entry defined. The loop count is 16, so both default arrays must be
            // at least that long.
            GAME_SETTINGS_VALUE[i] = GAME_SETTINGS_DEFAULT_VALUE[i];
        }
        // The RSB group gets its defaults the same way as the game settings, with the same
        // 16-entry length requirement on both arrays.
        for(i=0;i<16;i++)
        {
            RSB_SETTINGS_VALUE[i] = RSB_SETTINGS_DEFAULT_VALUE[i];
        }
        // Update_Settings runs for both groups, 0 and 1, with the defaults so they take effect
        // even when no settings file exists. The same pair of calls repeats after the file has
        // been read.
        Update_Settings(0);
        Update_Settings(1);
        // event_refresh_map is raised together with each application of the settings.
        event_refresh_map = true;

        // Read Settings from file UNIVTNSettings.uts
        if (System.IO.File.Exists("UNIVTNSettings.uts"))
        {
            using (BinaryReader SETTINGS_file = new BinaryReader(File.Open("UNIVTNSettings.uts", FileMode.Open, FileAccess.Read)))
            {
                // ressky is reused as the buffer and replaces the statistics bytes read earlier.
                ressky = new byte[SETTINGS_file.BaseStream.Length];
                SETTINGS_file.Read(ressky, 0, (int)SETTINGS_file.BaseStream.Length);
                // The first 8 bytes are skipped as a header, as in the statistics file. The rest
                // is read as (index, value) byte pairs up to the end of the file, 2 bytes per
                // step, so the remainder is expected to hold whole pairs.
                int SETTINGS_pos = 8;
                while (SETTINGS_pos < SETTINGS_file.BaseStream.Length)
                {
                    // Example: bytes 3, 1 set GAME_SETTINGS_VALUE[3] to 1. Indices 16 to 31 and 64
                    // to 255 match neither range and are skipped. When an index appears twice, the
                    // later pair wins because it is written last.
                    int gs_idx = ressky[SETTINGS_pos];
                    SETTINGS_pos += 1;
                    byte gs_val = ressky[SETTINGS_pos];
                    SETTINGS_pos += 1;
                    if((gs_idx >= 0) &&(gs_idx <= 15))  GAME_SETTINGS_VALUE[gs_idx] = gs_val;
                    // Indices from 32 up to 63 go to RSB_SETTINGS_VALUE at (index - 32), so both
                    // groups share one index space in the file. Example: index 35 sets RSB entry 3.
                    if ((gs_idx >= 32) && (gs_idx <= 63)) RSB_SETTINGS_VALUE[gs_idx - 32] = gs_val;
                }
                // Applied again so the values from the file replace the defaults applied above.
                Update_Settings(0);
                Update_Settings(1);
                event_refresh_map = true;
            }
        }

        // Update_Phys_Parameter from RSB-Settings
        RSB_UPDATE_PHYS_PARAMETER();

        // Runs only after both the defaults and the settings file have been applied.
        Set_Display_Mode();

        // Prefix for the terrain path. The name read from the mission chunk is appended to it
        // later.
        terrain_file = "DATA/";

        tcol = Color.white;
        tcol.r = 255;
        tcol.g = 255;
        tcol.b = 0;
        tcol.a = 255;

        // The chunk index tables are sized to MAX_CHUNKS and allocated before the first parse_res
        // call. Every chunk lookup after a parse_res call reads idx_adr, idx_cid or idx_num.
        idx_cid = new int[MAX_CHUNKS];
        idx_adr = new int[MAX_CHUNKS];
        idx_con = new int[MAX_CHUNKS];
        idx_typ = new int[MAX_CHUNKS];
        idx_num = new int[MAX_CHUNKS];
        idx_len = new int[MAX_CHUNKS];
        chunkpos = new int[MAX_CHUNKS];
        chunktyp = new byte[MAX_CHUNKS];
        chunkcon = new byte[MAX_CHUNKS];
        chunkid = new int[MAX_CHUNKS];

        // check if resource-files are available
        for (i = 0; i < 14; i++)
        {
            // RES_AVAIL gets 1 or 0 for each of the 14 entries of ALL_RES. These flags drive both
            // the resource choice below and the file-set checks further down.
            RES_AVAIL[i] = 0;
            if (System.IO.File.Exists(ALL_RES[i]) == true)
            {
                RES_AVAIL[i] = 1;
            }
        }

        // Later assignments override earlier ones, so for each slot the last available file in
        // this list wins. OBJ_RES takes ALL_RES[0] when present, else ALL_RES[10]. When no
        // candidate exists, the TN_Menu field keeps whatever it already held.
        if (RES_AVAIL[10] == 1) TN_Menu.OBJ_RES = ALL_RES[10];
        if (RES_AVAIL[0] == 1) TN_Menu.OBJ_RES = ALL_RES[0];
        // GAME_RES prefers ALL_RES[1], then [7], then [5]. BASE_RES right after uses the same
        // ranking with [2] at the top.
        if (RES_AVAIL[5] == 1) TN_Menu.GAME_RES = ALL_RES[5];
        if (RES_AVAIL[7] == 1) TN_Menu.GAME_RES = ALL_RES[7];
        if (RES_AVAIL[1] == 1) TN_Menu.GAME_RES = ALL_RES[1];
        if (RES_AVAIL[5] == 1) TN_Menu.BASE_RES = ALL_RES[5];
        if (RES_AVAIL[7] == 1) TN_Menu.BASE_RES = ALL_RES[7];
        if (RES_AVAIL[2] == 1) TN_Menu.BASE_RES = ALL_RES[2];
        // MISS_RES prefers ALL_RES[3], then [8], then [6]. SOUND_RES prefers [4] over [9].
        // HELM_RES and HLMTX_RES each have a single candidate.
        if (RES_AVAIL[6] == 1) TN_Menu.MISS_RES = ALL_RES[6];
        if (RES_AVAIL[8] == 1) TN_Menu.MISS_RES = ALL_RES[8];
        if (RES_AVAIL[3] == 1) TN_Menu.MISS_RES = ALL_RES[3];
        if (RES_AVAIL[9] == 1) TN_Menu.SOUND_RES = ALL_RES[9];
        if (RES_AVAIL[4] == 1) TN_Menu.SOUND_RES = ALL_RES[4];
        if (RES_AVAIL[12] == 1) TN_Menu.HELM_RES = ALL_RES[12];
        if (RES_AVAIL[13] == 1) TN_Menu.HLMTX_RES = ALL_RES[13];

        // texpalette holds one 256-entry palette, rebuilt for each planet file. texplanetG holds
        // one average colour per texture slot across all planet files, 320 slots in all.
        texpalette = new Color32[256];
        texplanetG = new Color32[320];

        // read planet data to calc color-palette for height+color map
        tmpplanetenanzahl = 0;
        // For each of the 5 planet files that exists, the file is parsed, its palette is built and
        // each of its textures is reduced to one average colour. A missing file leaves its block
        // of texplanetG untouched.
        for (i = 0; i < 5; i++)
        {
            PLNT_AVAIL[i] = 0;
            if (System.IO.File.Exists(ALL_PLNTS[i]) == true)
            {
                PLNT_AVAIL[i] = 1;
            }

            if (PLNT_AVAIL[i] == 1)
            {
                using (BinaryReader fsp1 = new BinaryReader(File.Open(ALL_PLNTS[i], FileMode.Open, FileAccess.Read)))
                {
                    // resplanet is replaced for each planet file, so the chunk addresses looked up
                    // after parse_res refer to this file's bytes.
                    resplanet = new byte[fsp1.BaseStream.Length];
                    fsp1.Read(resplanet, 0, (int)fsp1.BaseStream.Length);
                    parse_res(ref resplanet);
                    // Chunk 50 gives startar, where the palette colour bytes read below begin.
                    // Chunk 48 gives startch, where the texture pixels begin. The first byte of
                    // chunk 41 gives the texture count, 0 to 255.
                    chunkid_planetendung = find_chunkid(50);
                    startar = idx_adr[chunkid_planetendung];
                    chunkid_planetendung = find_chunkid(48);
                    startch = idx_adr[chunkid_planetendung];
                    chunkid_planetendung = find_chunkid(41);
                    tmpplanetenanzahl = resplanet[idx_adr[chunkid_planetendung]];
                    // generate color-palette
                    for (count = 0; count < 256; count++)
                    {
                        // Entries 0 to 16 come from hack_plnt0_col. Entries 17 to 255 read 3 bytes
                        // each from startar, so that data must hold (256 - 17) * 3 = 717 bytes.
                        if (count < 17)
                        {
                            tcol = hack_plnt0_col(count);
                        }
                        else
                        {
                            // Example: entry 20 reads red, green and blue at startar + 9, + 10 and
                            // + 11.
                            idx = startar + (count - 17) * 3;
                            tcol.r = resplanet[idx];
                            tcol.g = resplanet[idx + 1];
                            tcol.b = resplanet[idx + 2];
                            tcol.a = 255;
                        }
                        texpalette[count] = tcol;
                    }
                    // generate planetmap-"color" for every to be used chunk-id
                    for (c = 0; c < tmpplanetenanzahl; c++)
                    {
                        sum_r = 0;
                        sum_g = 0;
                        sum_b = 0;
                        // Each texture is a 64 x 64 grid of palette indices stored 4096 bytes
                        // apart per texture. The three sums add up
                        // the red, green and blue of every cell.
                        for (ty = 0; ty < 64; ty++)
                        {
                            for (tx = 0; tx < 64; tx++)
                            {
                                // Example: texture 2, row 1, column 3 is read at startch + 8192 +
                                // 64 + 3. The byte is a palette index, so each cell's colour comes
                                // from the palette just built for this planet.
                                idx = resplanet[startch + (4096 * c) + (ty * 64) + tx];
                                sum_r = sum_r + texpalette[idx].r;
                                sum_g = sum_g + texpalette[idx].g;
                                sum_b = sum_b + texpalette[idx].b;
                            }
                        }
                        // Each planet file owns a block of MAX_OBJ_TEX_USED slots starting at i *
                        // MAX_OBJ_TEX_USED. The texture count must not exceed MAX_OBJ_TEX_USED,
                        // and the last block must end within the 320 entries. The terrain preview
                        // later picks a block with current_planet the same way.
                        id = (i * MAX_OBJ_TEX_USED) + c;
                        // The sums are divided by 4096 to give one average colour per
                        // texture. Convert.ToByte throws if a quotient exceeds 255.
                        texplanetG[id].r = Convert.ToByte(sum_r / 4096);
                        texplanetG[id].g = Convert.ToByte(sum_g / 4096);
                        texplanetG[id].b = Convert.ToByte(sum_b / 4096);
                        texplanetG[id].a = 255;
                    }
                }
            }
        }

        // check if skys are available
        for (i = 0; i < 6; i++)
        {
            // SKYS_AVAIL records which of the 6 sky files exist; no sky data is loaded here.
            SKYS_AVAIL[i] = 0;
            if (System.IO.File.Exists(ALL_SKYS[i]) == true)
            {
                SKYS_AVAIL[i] = 1;
            }
        }

        // check if maps are available
        for (i = 0; i < NUMBEROFMISSIONS; i++)
        {
            // MAPS_AVAIL and MISS_AVAIL each hold one flag per mission slot. In the set checks
            // below, slot 0 belongs to the first demo set, slots 1 to 3 to the second, and slots 4
            // onward to the full set.
            MAPS_AVAIL[i] = 0;
            if (System.IO.File.Exists(ALL_MAPS[i]) == true)
            {
                MAPS_AVAIL[i] = 1;
            }
        }

        // check if missions are available
        for (i = 0; i < NUMBEROFMISSIONS; i++)
        {
            MISS_AVAIL[i] = 0;
            if (System.IO.File.Exists(ALL_MISSIONS[i]) == true)
            {
                MISS_AVAIL[i] = 1;
            }
        }

        // Counts the music files found. The log uses 0 and NUMBEROFMUSIC to pick its wording.
        NUMBEROFMUSIC_AVAIL = 0;
        for (i = 0; i < NUMBEROFMUSIC; i++)
        {
            // MUSIC_AVAIL marks each present track, but only ALL_MUSIC[0] is loaded, near the end
            // of Awake.
            MUSIC_AVAIL[i] = 0;
            if (System.IO.File.Exists(ALL_MUSIC[i]) == true)
            {
                MUSIC_AVAIL[i] = 1;
                NUMBEROFMUSIC_AVAIL++;
            }
        }

        // The first demo set counts only when all of these are present: map, mission, sky and
        // planet 0, and ALL_RES entries 5, 6, 9, 10, 11, 12 and 13. The log's missing-file list
        // repeats these checks one by one, so a change here must be mirrored there.
        RES_DEMO1_AVAIL = true;
        if (MAPS_AVAIL[0] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (MISS_AVAIL[0] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (SKYS_AVAIL[0] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (PLNT_AVAIL[0] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[5] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[6] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[9] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[10] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[11] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[12] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }
        if (RES_AVAIL[13] == 0)
        {
            RES_DEMO1_AVAIL = false;
        }

        // The second demo set needs maps and missions 1 to 3, skies 0 and 5, planets 0 and 4, and
        // ALL_RES entries 7 to 13. The log lists the same files again in the same order.
        RES_DEMO2_AVAIL = true;
        if (MAPS_AVAIL[1] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (MAPS_AVAIL[2] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (MAPS_AVAIL[3] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (MISS_AVAIL[1] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (MISS_AVAIL[2] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (MISS_AVAIL[3] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (SKYS_AVAIL[0] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (SKYS_AVAIL[5] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (PLNT_AVAIL[0] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (PLNT_AVAIL[4] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[7] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[8] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[9] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[10] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[11] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[12] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }
        if (RES_AVAIL[13] == 0)
        {
            RES_DEMO2_AVAIL = false;
        }

        // The full set needs every map and mission from slot 4 up, all 6 skies, all 5 planets, and
        // ALL_RES entries 0 to 4 plus 12 and 13. Entries 0 to 4 are exactly the ones the resource
        // choice above ranks highest for each slot.
        RES_FULL_AVAIL = true;
        for (i = 4; i < NUMBEROFMISSIONS; i++)
        {
            if (MISS_AVAIL[i] == 0)
            {
                RES_FULL_AVAIL = false;
            }
        }
        for (i = 4; i < NUMBEROFMISSIONS; i++)
        {
            if (MAPS_AVAIL[i] == 0)
            {
                RES_FULL_AVAIL = false;
            }
        }
        for (i = 0; i < 6; i++)
        {
            if (SKYS_AVAIL[i] == 0)
            {
                RES_FULL_AVAIL = false;
            }
        }
        for (i = 0; i < 5; i++)
        {
            if (PLNT_AVAIL[i] == 0)
            {
                RES_FULL_AVAIL = false;
            }
        }
        if (RES_AVAIL[0] == 0)
        {
            RES_FULL_AVAIL = false;
        }
        if (RES_AVAIL[1] == 0)
        {
            RES_FULL_AVAIL = false;
        }
        if (RES_AVAIL[2] == 0)
        {
            RES_FULL_AVAIL = false;
        }
        if (RES_AVAIL[3] == 0)
        {
            RES_FULL_AVAIL = false;
        }
        if (RES_AVAIL[4] == 0)
        {
            RES_FULL_AVAIL = false;
        }
        if (RES_AVAIL[12] == 0)
        {
            RES_FULL_AVAIL = false;
        }
        if (RES_AVAIL[13] == 0)
        {
            RES_FULL_AVAIL = false;
        }

        // create logfile
        if (TN_Menu.FIRST_STARTUP == true)
        {
            // The flag is cleared before writing, so later runs of this Awake skip the log while
            // it stays false.
            TN_Menu.FIRST_STARTUP = false;
            // CreateText replaces any earlier log. The music loader further down appends to this
            // same file when a track fails its header checks.
            using (TextWriter tw = System.IO.File.CreateText("UNIVTNStartupLog.txt"))
            {
                // D2 pads the minor version to two digits, so major 1 and minor 5 print as V1.05.
                tw.WriteLine("UNIVTN V" + TN_Menu.TNVR_VERSION_MAJOR + "." + (TN_Menu.TNVR_VERSION_MINOR.ToString("D2")) + " Startup Log");
                tw.WriteLine("");
                if (RES_DEMO1_AVAIL)
                {
                    tw.WriteLine("Demo 1: Files found.");
                }
                else
                {
                    tw.WriteLine("Demo 1: Files NOT found.");
                }

                if (RES_DEMO2_AVAIL)
                {
                    tw.WriteLine("Demo 2: Files found.");
                }
                else
                {
                    tw.WriteLine("Demo 2: Files NOT found.");
                }

                if (RES_FULL_AVAIL)
                {
                    tw.WriteLine("Full Version: Files found.");
                }
                else
                {
                    tw.WriteLine("Full Version: Files NOT found.");
                }

                tw.WriteLine("");
                tw.WriteLine("");

                // The eight tests cover every combination of the three set flags, so exactly one
                // of these summary lines is written.
                if ((!RES_DEMO1_AVAIL) && (!RES_DEMO2_AVAIL) && (!RES_FULL_AVAIL))
                {
                    tw.WriteLine("*** ERROR *** At least one set of files is necessary to play UNIVTN.");
                }
                if ((RES_DEMO1_AVAIL) && (!RES_DEMO2_AVAIL) && (!RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use Demo 1 data only.");
                }
                if ((!RES_DEMO1_AVAIL) && (RES_DEMO2_AVAIL) && (!RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use Demo 2 data only.");
                }
                if ((RES_DEMO1_AVAIL) && (RES_DEMO2_AVAIL) && (!RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use Demo 1 and 2 data only.");
                }
                if ((!RES_DEMO1_AVAIL) && (!RES_DEMO2_AVAIL) && (RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use data from the Full Version.");
                }
                if ((RES_DEMO1_AVAIL) && (!RES_DEMO2_AVAIL) && (RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use data from the 1st Demo and the Full Version.");
                }
                if ((!RES_DEMO1_AVAIL) && (RES_DEMO2_AVAIL) && (RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use data from the 2nd Demo and the Full Version.");
                }
                if ((RES_DEMO1_AVAIL) && (RES_DEMO2_AVAIL) && (RES_FULL_AVAIL))
                {
                    tw.WriteLine("UNIVTN will use data from the 1st and the 2nd Demo and the Full Version.");
                }

                tw.WriteLine("");
                tw.WriteLine("");

                // Three wordings: none found, all found, or a count in the form found-count of
                // NUMBEROFMUSIC.
                if (NUMBEROFMUSIC_AVAIL == 0)
                {
                    tw.WriteLine("No music tracks found.");
                }
                else if (NUMBEROFMUSIC_AVAIL == NUMBEROFMUSIC)
                {
                    tw.WriteLine("All music tracks found.");
                }
                else
                {
                    tw.WriteLine(NUMBEROFMUSIC_AVAIL + " of " + NUMBEROFMUSIC + " music tracks found.");
                }
                tw.WriteLine("");
                tw.WriteLine("");

                tw.WriteLine("---- File Details ----");
                // Each block below runs only for a set that failed its check. It names the same
                // files that check tested, in the same order.
                if (!RES_DEMO1_AVAIL)
                {
                    tw.WriteLine("Demo 1: missing files:");
                    if (MAPS_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_MAPS[0] + " NOT found.");
                    }
                    if (MISS_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_MISSIONS[0] + " NOT found.");
                    }
                    if (SKYS_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_SKYS[0] + " NOT found.");
                    }
                    if (PLNT_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_PLNTS[0] + " NOT found.");
                    }
                    if (RES_AVAIL[5] == 0)
                    {
                        tw.WriteLine(ALL_RES[5] + " NOT found.");
                    }
                    if (RES_AVAIL[6] == 0)
                    {
                        tw.WriteLine(ALL_RES[6] + " NOT found.");
                    }
                    if (RES_AVAIL[9] == 0)
                    {
                        tw.WriteLine(ALL_RES[9] + " NOT found.");
                    }
                    if (RES_AVAIL[10] == 0)
                    {
                        tw.WriteLine(ALL_RES[10] + " NOT found.");
                    }
                    if (RES_AVAIL[11] == 0)
                    {
                        tw.WriteLine(ALL_RES[11] + " NOT found.");
                    }
                    if (RES_AVAIL[12] == 0)
                    {
                        tw.WriteLine(ALL_RES[12] + " NOT found.");
                    }
                    if (RES_AVAIL[13] == 0)
                    {
                        tw.WriteLine(ALL_RES[13] + " NOT found.");
                    }
                    tw.WriteLine("");
                    tw.WriteLine("");
                }
                if (!RES_DEMO2_AVAIL)
                {
                    tw.WriteLine("Demo 2: missing files:");
                    if (MAPS_AVAIL[1] == 0)
                    {
                        tw.WriteLine(ALL_MAPS[1] + " NOT found.");
                    }
                    if (MAPS_AVAIL[2] == 0)
                    {
                        tw.WriteLine(ALL_MAPS[2] + " NOT found.");
                    }
                    if (MAPS_AVAIL[3] == 0)
                    {
                        tw.WriteLine(ALL_MAPS[3] + " NOT found.");
                    }
                    if (MISS_AVAIL[1] == 0)
                    {
                        tw.WriteLine(ALL_MISSIONS[1] + " NOT found.");
                    }
                    if (MISS_AVAIL[2] == 0)
                    {
                        tw.WriteLine(ALL_MISSIONS[2] + " NOT found.");
                    }
                    if (MISS_AVAIL[3] == 0)
                    {
                        tw.WriteLine(ALL_MISSIONS[3] + " NOT found.");
                    }
                    if (SKYS_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_SKYS[0] + " NOT found.");
                    }
                    if (SKYS_AVAIL[5] == 0)
                    {
                        tw.WriteLine(ALL_SKYS[5] + " NOT found.");
                    }
                    if (PLNT_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_PLNTS[0] + " NOT found.");
                    }
                    if (PLNT_AVAIL[4] == 0)
                    {
                        tw.WriteLine(ALL_PLNTS[4] + " NOT found.");
                    }
                    if (RES_AVAIL[7] == 0)
                    {
                        tw.WriteLine(ALL_RES[7] + " NOT found.");
                    }
                    if (RES_AVAIL[8] == 0)
                    {
                        tw.WriteLine(ALL_RES[8] + " NOT found.");
                    }
                    if (RES_AVAIL[9] == 0)
                    {
                        tw.WriteLine(ALL_RES[9] + " NOT found.");
                    }
                    if (RES_AVAIL[10] == 0)
                    {
                        tw.WriteLine(ALL_RES[10] + " NOT found.");
                    }
                    if (RES_AVAIL[11] == 0)
                    {
                        tw.WriteLine(ALL_RES[11] + " NOT found.");
                    }
                    if (RES_AVAIL[12] == 0)
                    {
                        tw.WriteLine(ALL_RES[12] + " NOT found.");
                    }
                    if (RES_AVAIL[13] == 0)
                    {
                        tw.WriteLine(ALL_RES[13] + " NOT found.");
                    }
                    tw.WriteLine("");
                    tw.WriteLine("");
                }
                if (!RES_FULL_AVAIL)
                {
                    tw.WriteLine("Full Version: missing files:");
                    // Walks the same ranges as the RES_FULL_AVAIL loops: missions and then maps
                    // from slot 4, all skies, all planets, then the single ALL_RES entries.
                    for (i = 4; i < NUMBEROFMISSIONS; i++)
                    {
                        if (MISS_AVAIL[i] == 0)
                        {
                            tw.WriteLine(ALL_MISSIONS[i] + " NOT found.");
                        }
                    }
                    for (i = 4; i < NUMBEROFMISSIONS; i++)
                    {
                        if (MAPS_AVAIL[i] == 0)
                        {
                            tw.WriteLine(ALL_MAPS[i] + " NOT found.");
                        }
                    }
                    for (i = 0; i < 6; i++)
                    {
                        if (SKYS_AVAIL[i] == 0)
                        {
                            tw.WriteLine(ALL_SKYS[i] + " NOT found.");
                        }
                    }
                    for (i = 0; i < 5; i++)
                    {
                        if (PLNT_AVAIL[i] == 0)
                        {
                            tw.WriteLine(ALL_PLNTS[i] + " NOT found.");
                        }
                    }
                    if (RES_AVAIL[0] == 0)
                    {
                        tw.WriteLine(ALL_RES[0] + " NOT found.");
                    }
                    if (RES_AVAIL[1] == 0)
                    {
                        tw.WriteLine(ALL_RES[1] + " NOT found.");
                    }
                    if (RES_AVAIL[2] == 0)
                    {
                        tw.WriteLine(ALL_RES[2] + " NOT found.");
                    }
                    if (RES_AVAIL[3] == 0)
                    {
                        tw.WriteLine(ALL_RES[3] + " NOT found.");
                    }
                    if (RES_AVAIL[4] == 0)
                    {
                        tw.WriteLine(ALL_RES[4] + " NOT found.");
                    }
                    if (RES_AVAIL[12] == 0)
                    {
                        tw.WriteLine(ALL_RES[12] + " NOT found.");
                    }
                    if (RES_AVAIL[13] == 0)
                    {
                        tw.WriteLine(ALL_RES[13] + " NOT found.");
                    }
                    tw.WriteLine("");
                    tw.WriteLine("");
                }
                // Lists each absent track only when at least one is missing.
                if (NUMBEROFMUSIC_AVAIL != NUMBEROFMUSIC)
                {
                    tw.WriteLine("Music files: ");
                    for (i = 0; i < NUMBEROFMUSIC; i++)
                    {
                        if (MUSIC_AVAIL[i] == 0)
                        {
                            tw.WriteLine(ALL_MUSIC[i] + " NOT found.");
                        }
                    }
                }
                tw.Flush();
                tw.Close();
            }
        }

        if (!RES_FULL_AVAIL)
        {
            // Without the full set, the upper limit of RSB settings 5 to 9 is lowered to 1.
            RSB_SETTINGS_MAX_VALUE[5] = 1;
            RSB_SETTINGS_MAX_VALUE[6] = 1;
            RSB_SETTINGS_MAX_VALUE[7] = 1;
            RSB_SETTINGS_MAX_VALUE[8] = 1;
            RSB_SETTINGS_MAX_VALUE[9] = 1;

        }

        // With no complete set, the else branch is skipped, so no mission, terrain, font or sound
        // data is read and no scene objects are built. Application.Quit returns to this method, so
        // the VR and input setup after the else still runs.
        if ((!RES_DEMO1_AVAIL) && (!RES_DEMO2_AVAIL) && (!RES_FULL_AVAIL))
        {
            Debug.Log("KEINE DATA-FILES GEFUNDEN!!");
            Cursor.lockState = CursorLockMode.None;
            Application.Quit();
        }

        else
        {
            // Starts from the last mission played and moves forward to the first slot whose
            // mission file exists.
            current_mission = TN_Menu.last_mission;
            while ((MISS_AVAIL[current_mission] == 0) && (current_mission < NUMBEROFMISSIONS))
            {
                current_mission++;
            }
            // my_y_min starts above any decoded height, whose maximum is 511.75, so the first
            // sample always replaces it.
            float my_y_min = 10000;

            TN_Menu.MISSION = ALL_MISSIONS[current_mission];

            using (BinaryReader fsm = new BinaryReader(File.Open(ALL_MISSIONS[current_mission], FileMode.Open, FileAccess.Read)))
            {
                // map first holds the mission file. It is replaced by the terrain file in the next
                // block, so all mission chunks must be read before then.
                map = new byte[fsm.BaseStream.Length];
                fsm.Read(map, 0, (int)fsm.BaseStream.Length);

                // parse
                parse_res(ref map);
                // Chunk 170 holds a name ended by a zero byte. Its bytes are appended one at a
                // time to the DATA/ prefix.
                adr_orig = idx_adr[find_chunkid(170)];
                for (i = 0; map[adr_orig + i] != 0; i++)
                {
                    terrain_file = terrain_file + Convert.ToChar(map[adr_orig + i]);
                }
                // The whole path is upper-cased, so a name stored in lower case is opened in upper
                // case.
                terrain_file = terrain_file.ToUpper();

                adr_orig = idx_adr[find_chunkid(178)];
                // Subtracting 48 turns an ASCII digit into its value, so the byte for the digit 2
                // gives sky 2. If the byte after it is not 46, the sky index is set to 5 instead.
                current_sky = Convert.ToInt32(map[adr_orig + 3]) - 48;
                if (map[adr_orig + 4] != 46) current_sky = 5;
                // Weather_Mode is a short at offset 39 of chunk 178, and Gravity is a fixed value
                // at offset 21. They are decoded by read_short and read_fixed.
                Weather_Mode = read_short(adr_orig + 39, ref map);
                Gravity = read_fixed(adr_orig + 21, ref map);

                adr_orig = idx_adr[find_chunkid(176)];
                // Positions are shifted by 256 and scaled by 6. Example: a fixed value of 0 gives
                // 1536, -256 gives 0 and 100 gives 2136. The pickup pair sits 248 bytes after the
                // drop-point pair, each pair stored as x then y, 4 bytes apart.
                MISS_droppoint.x = 6f * (256f + read_fixed(adr_orig, ref map));
                MISS_droppoint.y = 6f * (256f + read_fixed(adr_orig + 4, ref map));
                MISS_pickup.x = 6f * (256f + read_fixed(adr_orig + 248, ref map));
                MISS_pickup.y = 6f * (256f + read_fixed(adr_orig + 248 + 4, ref map));
            }

            // terrain_file was built from the mission data above. Parsing it replaces map and the
            // chunk tables.
            using (BinaryReader fsm = new BinaryReader(File.Open(terrain_file, FileMode.Open, FileAccess.Read)))
            {
                map = new byte[fsm.BaseStream.Length];
                fsm.Read(map, 0, (int)fsm.BaseStream.Length);

                // parse
                parse_res(ref map);

                // The planet digit sits 27 bytes into chunk 80 (20 + 7) and is decoded the same
                // minus-48 way. current_planet must be 0 to 4 to pick one of the planet blocks in
                // texplanetG.
                adr_orig = idx_adr[find_chunkid(80)] + 20;
                current_planet = Convert.ToInt32(map[adr_orig + 7]) - 48;

                // terrain_hires_offset is the start of chunk 86. Both loops below address it in
                // 3-byte cells of a grid 513 cells wide.
                terrain_hires_offset = idx_adr[find_chunkid(86)];

                // generate height-map;
                terrain_high = new float[(129 * 129)];
                for (ty = 0; ty < 129; ty++)
                {
                    for (tx = 0; tx < 129; tx++)
                    {
                        // Samples every 4th cell in each direction; a row step of 512 * 4 + 4 =
                        // 2052 cells is 4 rows of 513. Example: tx 1, ty 1 reads cell 4 + 2048 + 4
                        // = 2056, byte offset 6168. tx and ty of 128 reach cell 512, the last
                        // column and row.
                        cx = terrain_hires_offset + (3 * ((tx * 4) + (ty * 512 * 4) + ty * 4));
                        ch = map[cx + 1];
                        // The low 7 bits of this byte times 16, plus the high nibble of ch, give 0
                        // to 2047. With bit 7 set, 2048 is subtracted, and the result is scaled by
                        // 0.25. Example: cw 129 and ch 48 give 16 + 3 - 2048 = -2029, so -507.25.
                        // Heights span -512 to 511.75.
                        cw = map[cx + 2];
                        // high is signed
                        if ((cw & 128) == 128)
                            map_high = 0.25f * (-2048 + ((cw & 127) * 16) + ((ch & (255 - 15)) >> 4));
                        else
                            map_high = 0.25f * ((cw & 127) * 16 + ((ch & (255 - 15)) >> 4));
                        // The lowest height is kept so the preview mesh can subtract it and put
                        // its lowest point at y 0.
                        if (map_high < my_y_min) my_y_min = map_high;
                        // Rows are stored flipped, with file row 0 at grid row 128. This matches
                        // the preview texture, which flips its rows the same way.
                        idx = tx + (129 * (128 - ty));
                        terrain_high[idx] = map_high;
                    }
                }

                // generate initial texture-map
                boo0 = false;
                // boo0 turns on dimming of bluish textures for planet 4 when shadows are not
                // calculated, and for any planet when shadows are calculated with a sun angle of
                // 0.
                if ((current_planet == 4) && (TN_Menu.Calculate_Shadows == false))
                {
                    boo0 = true;
                }
                if ((TN_Menu.Calculate_Shadows == true) && (TN_Menu.Calculate_Shadows_Sunangle == 0))
                {
                    boo0 = true;
                }
                TEX_preview_orig = new Color32[262144]; // =512*512
                for (ty = 0; ty < 512; ty++)
                {
                    for (tx = 0; tx < 512; tx++)
                    {
                        // Full-resolution pass with one cell per pixel and 513 cells to a row, so
                        // the grid's last column and row are not read. Example: tx 2, ty 1 reads
                        // cell 515.
                        cx = terrain_hires_offset + (3 * ((tx * 1) + (ty * 513 * 1)));
                        cw = map[cx];
                        ch = map[cx + 1];
                        // The low 6 bits of the first byte pick texture 0 to 63 within the current
                        // planet's block.
                        id = current_planet * MAX_OBJ_TEX_USED + Convert.ToByte(cw & (63));
                        // Bit 7 of the first byte is the low bit and the low 2 bits of the second
                        // byte are the upper bits of a shade level from 0 to 7; each level darkens
                        // by 31. Example: level 3 gives 255 - 93 = 162, and level 7 gives 38.
                        map_shadow = Convert.ToByte(255 - (31 * ((cw >> 7) + ((ch & 3) << 1))));
                        // Stored at row 511 - ty so the image is flipped vertically, matching the
                        // height grid.
                        idx = tx + (512 * (511 - ty));
                        // The shade scales each channel: 162 * 200 >> 8 = 126. The product is at
                        // most 255 * 255, so the result fits a byte.
                        TEX_preview_orig[idx].r = Convert.ToByte((map_shadow * texplanetG[id].r) >> 8);
                        TEX_preview_orig[idx].g = Convert.ToByte((map_shadow * texplanetG[id].g) >> 8);
                        TEX_preview_orig[idx].b = Convert.ToByte((map_shadow * texplanetG[id].b) >> 8);
                        if (boo0)
                        {
                            // A texture counts as bluish when its average blue exceeds both red
                            // and green. Its preview pixels are then cut to 30 percent.
                            if ((texplanetG[id].r < texplanetG[id].b) && (texplanetG[id].g < texplanetG[id].b))
                            {
                                TEX_preview_orig[idx].r = (byte)(TEX_preview_orig[idx].r * 0.3f);
                                TEX_preview_orig[idx].g = (byte)(TEX_preview_orig[idx].g * 0.3f);
                                TEX_preview_orig[idx].b = (byte)(TEX_preview_orig[idx].b * 0.3f);
                            }
                        }
                    }
                }
            }

            // BASE_RES is the file chosen above; resbase holds it for the title image.
            using (BinaryReader fsp1 = new BinaryReader(File.Open(TN_Menu.BASE_RES, FileMode.Open, FileAccess.Read)))
            {
                resbase = new byte[fsp1.BaseStream.Length];
                fsp1.Read(resbase, 0, (int)fsp1.BaseStream.Length);

                // parse
                parse_res(ref resbase);
                // The title chunk id follows the BASE_RES ranking: 205 when ALL_RES[2] is present,
                // otherwise 452 when entry 5 or 7 is present, else 205.
                chunkid_planetendung = 205;
                if (RES_AVAIL[5] == 1) chunkid_planetendung = 452;
                if (RES_AVAIL[7] == 1) chunkid_planetendung = 452;
                if (RES_AVAIL[2] == 1) chunkid_planetendung = 205;
                // Scans every parsed chunk and keeps the index of the last one carrying that id.
                for (i = 0; i < idx_max; i++)
                {
                    if (idx_cid[i] == chunkid_planetendung) count = i;
                }
                i = count;
                // The steps below treat the result as 640 by 480 pixels in row order and hand it
                // to a 640 by 480 texture, so the bitmap must hold 307200 colours.
                TEX_title_orig = extract_bitmap_with_palette(idx_adr[i], ref resbase);
            }


            // GAME_RES supplies the nine fonts; resfont holds its bytes while they are unpacked.
            using (BinaryReader fsp1 = new BinaryReader(File.Open(TN_Menu.GAME_RES, FileMode.Open, FileAccess.Read)))
            {
                resfont = new byte[fsp1.BaseStream.Length];
                fsp1.Read(resfont, 0, (int)fsp1.BaseStream.Length);

                // parse
                parse_res(ref resfont);

                // Nine fonts, each with 97 character offsets and a pixel block of 79440 colours,
                // which is 40 rows of 1986 pixels. A font taller than 40 rows does not fit.
                tncharxoff = new int[9, 97];
                tnfonts = new Color32[9, 79440];
                tnbitmapwidth = new int[9];
                tnbitmapheight = new int[9];

                for (ty = 0; ty < 9; ty++)
                {
                    for (tx = 0; tx < idx_max; tx++)
                    {
                        // Font ty comes from chunk id 353 + ty, taking the entry whose idx_num is
                        // 0.
                        if ((idx_cid[tx] == (353 + ty)) && (idx_num[tx] == 0))
                        {
                            // Header fields: tm at offset 0 chooses the pixel format, and tt at 36
                            // can shift the offset table. The offset table and the glyph bitmap
                            // start at the ints at 72 and 76, and tsx and tsy at 80 and 82 give
                            // the bitmap width and height.
                            tm = read_short(idx_adr[tx], ref resfont);
                            tt = read_short(idx_adr[tx] + 36, ref resfont);
                            read_short(idx_adr[tx] + 38, ref resfont);
                            charxoff_ofs = read_int(idx_adr[tx] + 72, ref resfont);
                            glyph_bitmap_ofs = read_int(idx_adr[tx] + 76, ref resfont);
                            tsx = read_short(idx_adr[tx] + 80, ref resfont);
                            tsy = read_short(idx_adr[tx] + 82, ref resfont);
                            tadro = 0;
                            // When tt is 0, the offset table starts 64 bytes further into the
                            // chunk.
                            if (tt == 0)
                            {
                                tadro = 64;
                            }
                            // Reads 97 two-byte offsets into tncharxoff for this font.
                            for (tc = 0; tc < 97; tc++)
                            {
                                tncharxoff[ty, tc] = read_short(idx_adr[tx] + charxoff_ofs + tadro + (tc * 2), ref resfont);
                            }
                            // tm 0 means a packed bitmap with 8 pixels per byte. tsx is then the
                            // row width in bytes, and tsx * 8 must not exceed 1986.
                            if (tm == 0)
                            {
                                tcol.r = 0;
                                tcol.g = 0;
                                tcol.b = 0;
                                tcol.a = 0;
                                // The font's rows are cleared to transparent first, because only
                                // set bits are written below.
                                for (tc = 0; tc < (tsy * 1986); tc++)
                                {
                                    tnfonts[ty, tc] = tcol;
                                }
                                tnbitmapwidth[ty] = 1986;
                                tnbitmapheight[ty] = tsy;
                                tcol.r = 255;
                                tcol.g = 255;
                                tcol.b = 255;
                                tcol.a = 255;
                                for (tay = 0; tay < tsy; tay++)
                                {
                                    for (tax = 0; tax < tsx; tax++)
                                    {
                                        // Bits map to pixels, most significant first. Example:
                                        // byte 160 has bits 128 and 32 set, which light pixels 0
                                        // and 2 of its 8-pixel group. tax 5 covers pixels 40 to 47
                                        // of the row.
                                        taw = resfont[idx_adr[tx] + glyph_bitmap_ofs + (tay * tsx) + tax];
                                        if ((taw & 128) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 0] = tcol;
                                        }
                                        if ((taw & 64) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 1] = tcol;
                                        }
                                        if ((taw & 32) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 2] = tcol;
                                        }
                                        if ((taw & 16) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 3] = tcol;
                                        }
                                        if ((taw & 8) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 4] = tcol;
                                        }
                                        if ((taw & 4) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 5] = tcol;
                                        }
                                        if ((taw & 2) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 6] = tcol;
                                        }
                                        if ((taw & 1) > 0)
                                        {
                                            tnfonts[ty, (tay * 1986) + (tax * 8) + 7] = tcol;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any other tm means one byte per pixel, tsx pixels wide, written
                                // opaque into the 1986-wide rows. Columns past tsx keep the zeroed
                                // default of the new array.
                                tnbitmapwidth[ty] = 1986;
                                tnbitmapheight[ty] = tsy;
                                Color32 to;
                                to = new Color32(0, 0, 0, 255); //rgba
                                for (tay = 0; tay < tsy; tay++)
                                {
                                    for (tax = 0; tax < tsx; tax++)
                                    {
                                        taw = resfont[idx_adr[tx] + glyph_bitmap_ofs + (tay * tsx) + tax];
                                        to.r = 0;
                                        // Only the listed byte values give a grey. Any other
                                        // value, including 250 and 252 to 254, gives opaque black.
                                        if (taw == 244) to.r = 172;
                                        if (taw == 245) to.r = 142;
                                        if (taw == 246) to.r = 122;
                                        if (taw == 247) to.r = 88;
                                        if (taw == 248) to.r = 48;
                                        if (taw == 249) to.r = 32;
                                        if (taw == 251) to.r = 96;
                                        if (taw == 255) to.r = 255;
                                        to.g = to.r;
                                        to.b = to.r;
                                        tnfonts[ty, (tay * 1986) + tax] = to;
                                    }
                                }
                            }

                        }
                    }
                }

            }

            // SOUND_RES is parsed into ressnd, and each listed chunk becomes one float sample
            // array.
            using (BinaryReader fsp1 = new BinaryReader(File.Open(TN_Menu.SOUND_RES, FileMode.Open, FileAccess.Read)))
            {
                ressnd = new byte[fsp1.BaseStream.Length];
                fsp1.Read(ressnd, 0, (int)fsp1.BaseStream.Length);

                // parse
                parse_res(ref ressnd);

                // The arrays are sized to MAX_SOUNDS, so tn_sound_idx must hold fewer entries than
                // that before its terminator.
                tn_sounds = new float[MAX_SOUNDS][];
                tn_sounds_length = new int[MAX_SOUNDS];
                tn_sounds_samplerate = new int[MAX_SOUNDS];

                // The list of chunk ids ends at the first entry that is 0 or negative.
                for (i = 0; tn_sound_idx[i] > 0; i++)
                {
                    id = find_chunkid(tn_sound_idx[i]);
                    cx = idx_adr[id];
                    // The sample count is big-endian at offsets 28 and 29: bytes 1, 44 give 300.
                    // The maximum is 65535.
                    tn_sounds_length[i] = ressnd[cx + 28] * 256 + ressnd[cx + 29];
                    tn_sounds[i] = new float[tn_sounds_length[i]];
                    // The rate comes from byte 30 as 1000000 / (256 - byte). Example: 156 gives
                    // 10000 Hz. The divisor ranges from 1 to 256, so it is never zero.
                    tn_sounds_samplerate[i] = 1000000 / ((256 - ressnd[cx + 30]));
                    for (c = 0; c < tn_sounds_length[i]; c++)
                    {
                        // Samples are unsigned bytes from offset 32, centred on 128: 0 gives -1.0,
                        // 128 gives 0 and 255 gives 0.9921875.
                        tn_sounds[i][c] = (ressnd[cx + c + 32] - 128) / 128f;
                    }
                }
            }



            // Covers the 640 by 480 title image, with index tx + 640 * ty, the same layout
            // SetPixels32 receives below.
            for (ty = 0; ty < 480; ty++)
            {
                for (tx = 0; tx < 640; tx++)
                {
                    // The mask is read flipped: 511 - ty, so the mask texture must be at least 512
                    // pixels high. A dark mask pixel (red byte < 128) makes the matching title
                    // pixel fully transparent.
                    tcol = TEX_logo_mask.GetPixel(tx, 511 - ty);
                    if (tcol.r < 128)
                    {
                        // Only alpha is cleared and the colour stays. The cutout shader set below
                        // then drops the pixel.
                        TEX_title_orig[tx + (640 * ty)].a = 0;
                    }
                }
            }

            // since this will be a static image we can set it up here
            TEX_title = new Texture2D(640, 480, TextureFormat.RGBA32, true);
            TEX_title.SetPixels32(TEX_title_orig);
            // The text call sits between SetPixels32 and Apply, so whatever it changes on
            // TEX_title is included in the upload.
            jprint_border_TNLOGO_pal(20, 20, 4, "Unofficial Noncommercial Incomplete Viewer for", new Color(1, 0, 0));
            TEX_title.wrapMode = TextureWrapMode.Clamp;
            TEX_title.filterMode = FilterMode.Trilinear;
            // Apply(true) also rebuilds the mipmaps, which the texture was created with and
            // Trilinear filtering samples.
            TEX_title.Apply(true);

            // The title is a single textured quad built from the four vertices and two triangles
            // below.
            GO_title = new GameObject();
            GO_title.name = "GO_Title";
            ME_title = new Mesh();
            // hard-coded vertices && uvs && tris
            VX_title = new Vector3[4];
            UV_title = new Vector2[4];
            TRIS_title = new int[6];

            // A quad of 1.33 by 1 keeps the 640 by 480 aspect ratio of the title image.
            VX_title[0] = new Vector3(0.000f, 0.000f, 0.000f);
            VX_title[1] = new Vector3(1.330f, 0.000f, 0.000f);
            VX_title[2] = new Vector3(1.330f, 1.000f, 0.000f);
            VX_title[3] = new Vector3(0.000f, 1.000f, 0.000f);

            UV_title[0] = new Vector2(0.000f, 1.000f); //u valuesinvert vertical
            UV_title[1] = new Vector2(1.000f, 1.000f); //since origo is bottom left, not topleft
            UV_title[2] = new Vector2(1.000f, 0.000f);
            UV_title[3] = new Vector2(0.000f, 0.000f);

            TRIS_title[0] = 2; //the order of the verteces in 
            TRIS_title[1] = 1; //the tri-array is important, otherwise
            TRIS_title[2] = 0; //the created plain renders inverted
            TRIS_title[3] = 3;
            TRIS_title[4] = 2;
            TRIS_title[5] = 0;

            ME_title.name = "ME_title";
            ME_title.vertices = VX_title;
            ME_title.uv = UV_title;
            ME_title.triangles = TRIS_title;

            MF_title = GO_title.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_title.mesh = ME_title;
            MR_title = GO_title.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            // Reading MR_title.material gives this renderer its own material instance, so the
            // shader, texture and colour set here affect only the title.
            MR_title.material.shader = Shader.Find("Unlit/Transparent Cutout");
            MR_title.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_title.material.mainTexture = TEX_title;
            MR_title.material.color = Color.white;
            // The title is placed 1 unit along +x and turned 90 degrees about y. The text,
            // settings and statistics panels use other positions and turns around the same centre.
            GO_title.transform.rotation = Quaternion.Euler(0, 90, 0);
            GO_title.transform.position = new Vector3(1.000f, 1.200f, 0.650f);
            GO_title.SetActive(true);

            // create textfield
            TEX_text_orig = new Color32[512 * 512];
            // Every pixel of the text field starts as transparent black.
            for (ty = 0; ty < 512; ty++)
            {
                for (tx = 0; tx < 512; tx++)
                {
                    TEX_text_orig[tx + (512 * ty)].r = 0;
                    TEX_text_orig[tx + (512 * ty)].g = 0;
                    TEX_text_orig[tx + (512 * ty)].b = 0;
                    TEX_text_orig[tx + (512 * ty)].a = 0;
                }
            }
            TEX_text = new Texture2D(512, 512, TextureFormat.RGBA32, true);
            TEX_text.SetPixels32(TEX_text_orig);

            TEX_text.wrapMode = TextureWrapMode.Clamp;
            TEX_text.filterMode = FilterMode.Trilinear;
            TEX_text.Apply(true);

            GO_text = new GameObject();
            GO_text.name = "GO_Text";
            ME_text = new Mesh();
            // hard-coded vertices && uvs && tris
            VX_text = new Vector3[4];
            UV_text = new Vector2[4];
            TRIS_text = new int[6];

            VX_text[0] = new Vector3(0.000f, 0.000f, 0.000f);
            VX_text[1] = new Vector3(1.400f, 0.000f, 0.000f);
            VX_text[2] = new Vector3(1.400f, 0.700f, 0.000f);
            VX_text[3] = new Vector3(0.000f, 0.700f, 0.000f);

            // The UVs cover only the upper half of the texture, v 0.5 to 1, so the 1.4 by 0.7 quad
            // shows a 512 by 256 region at the same 2:1 ratio.
            UV_text[0] = new Vector2(0.000f, 0.500f);
            UV_text[1] = new Vector2(1.000f, 0.500f);
            UV_text[2] = new Vector2(1.000f, 1.000f);
            UV_text[3] = new Vector2(0.000f, 1.000f);

            TRIS_text[0] = 2; //the order of the verteces in 
            TRIS_text[1] = 1; //the tri-array is important, otherwise
            TRIS_text[2] = 0; //the created plain renders inverted
            TRIS_text[3] = 3;
            TRIS_text[4] = 2;
            TRIS_text[5] = 0;

            ME_text.name = "ME_text";
            ME_text.vertices = VX_text;
            ME_text.uv = UV_text;
            ME_text.triangles = TRIS_text;

            MF_text = GO_text.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_text.mesh = ME_text;
            MR_text = GO_text.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MR_text.material.shader = Shader.Find("Unlit/Transparent Cutout");
            MR_text.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_text.material.mainTexture = TEX_text;
            MR_text.material.color = Color.white;
            GO_text.transform.rotation = Quaternion.Euler(0, 90, 0);
            GO_text.transform.position = new Vector3(1.000f, 0.700f, 0.150f);
            GO_text.SetActive(true);

            TEX_debugtext_A_orig = new Color32[512 * 512];
            for (ty = 0; ty < 512; ty++)
            {
                for (tx = 0; tx < 512; tx++)
                {
                    // Copies the settings-menu background pixel by pixel. GetPixel returns a
                    // Color, which is converted to bytes per channel.
                    tcol = TEX_SET_Menue.GetPixel(tx, ty);
                    TEX_debugtext_A_orig[tx + (512 * ty)].r = tcol.r;
                    TEX_debugtext_A_orig[tx + (512 * ty)].g = tcol.g;
                    TEX_debugtext_A_orig[tx + (512 * ty)].b = tcol.b;
                    TEX_debugtext_A_orig[tx + (512 * ty)].a = tcol.a;
                }
            }
            TEX_debugtext_A = new Texture2D(512, 512, TextureFormat.RGBA32, true);
            TEX_debugtext_A.SetPixels32(TEX_debugtext_A_orig);
            // Draws the 16 GAME_SETTINGS names 30 pixels apart from y 42, so the last one starts
            // at 492.
            for (int ax = 0; ax < 16; ax++)
            {
                jprint_border_debugA(16, (42 + (ax * 30)), 6, GAME_SETTINGS[ax], new Color(0.8f, 0.8f, 0.8f), new Color(0.0f, 0.0f, 0.0f));
            }
            // Reads the texture back so TEX_debugtext_A_orig holds the background plus whatever
            // the text calls changed. GetPixel sees SetPixels changes before Apply.
            for (ty = 0; ty < 512; ty++)
            {
                for (tx = 0; tx < 512; tx++)
                {
                    tcol = TEX_debugtext_A.GetPixel(tx, ty);
                    TEX_debugtext_A_orig[tx + (512 * ty)].r = tcol.r;
                    TEX_debugtext_A_orig[tx + (512 * ty)].g = tcol.g;
                    TEX_debugtext_A_orig[tx + (512 * ty)].b = tcol.b;
                    TEX_debugtext_A_orig[tx + (512 * ty)].a = tcol.a;
                }
            }

            TEX_debugtext_A.wrapMode = TextureWrapMode.Clamp;
            TEX_debugtext_A.filterMode = FilterMode.Trilinear;
            TEX_debugtext_A.Apply(true);

            GO_debugtext_A = new GameObject();
            GO_debugtext_A.name = "GO_DebugTextA";
            ME_debugtext_A = new Mesh();
            // hard-coded vertices && uvs && tris
            VX_debugtext_A = new Vector3[4];
            UV_debugtext_A = new Vector2[4];
            TRIS_debugtext_A = new int[6];

            VX_debugtext_A[0] = new Vector3(0.000f, 0.000f, 0.000f);
            VX_debugtext_A[1] = new Vector3(1.000f, 0.000f, 0.000f);
            VX_debugtext_A[2] = new Vector3(1.000f, 1.000f, 0.000f);
            VX_debugtext_A[3] = new Vector3(0.000f, 1.000f, 0.000f);

            UV_debugtext_A[0] = new Vector2(0.000f, 0.000f);
            UV_debugtext_A[1] = new Vector2(1.000f, 0.000f);
            UV_debugtext_A[2] = new Vector2(1.000f, 1.000f);
            UV_debugtext_A[3] = new Vector2(0.000f, 1.000f);

            TRIS_debugtext_A[0] = 2; //the order of the verteces in 
            TRIS_debugtext_A[1] = 1; //the tri-array is important, otherwise
            TRIS_debugtext_A[2] = 0; //the created plain renders inverted
            TRIS_debugtext_A[3] = 3;
            TRIS_debugtext_A[4] = 2;
            TRIS_debugtext_A[5] = 0;

            ME_debugtext_A.name = "ME_debugtext_A";
            ME_debugtext_A.vertices = VX_debugtext_A;
            ME_debugtext_A.uv = UV_debugtext_A;
            ME_debugtext_A.triangles = TRIS_debugtext_A;

            MF_debugtext_A = GO_debugtext_A.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_debugtext_A.mesh = ME_debugtext_A;
            MR_debugtext_A = GO_debugtext_A.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MR_debugtext_A.material.shader = Shader.Find("Unlit/Transparent Cutout");
            MR_debugtext_A.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_debugtext_A.material.mainTexture = TEX_debugtext_A;
            MR_debugtext_A.material.color = Color.white;
            // Panel A sits at -x, turned the opposite way from the title.
            GO_debugtext_A.transform.rotation = Quaternion.Euler(0, -90, 0);
            GO_debugtext_A.transform.position = new Vector3(-1.000f, 1.0000f, -0.500f);
            GO_debugtext_A.SetActive(true);

            TEX_debugtext_B_orig = new Color32[512 * 512];
            for (ty = 0; ty < 512; ty++)
            {
                // oy counts rows from the top of the image, while the texture's row 0 is at its
                // bottom.
                oy = 511 - ty;
                for (tx = 0; tx < 512; tx++)
                {
                    tcol = TEX_RSB_Menue.GetPixel(tx, ty);
                    // Three bands darken red and green: rows 0 to 153 from the top by 3, rows 154
                    // to 334 by 2, and the rest by 1.5. Blue is kept. Example: red 240 becomes 80,
                    // 120 or 160.
                    if (oy < 154)
                    {
                        TEX_debugtext_B_orig[tx + (512 * ty)].r = Convert.ToByte(tcol.r / 3);
                        TEX_debugtext_B_orig[tx + (512 * ty)].g = Convert.ToByte(tcol.g / 3);
                        TEX_debugtext_B_orig[tx + (512 * ty)].b = Convert.ToByte(tcol.b + 0);
                    }
                    if ((oy >= 154) && (oy <= 334))
                    {
                        TEX_debugtext_B_orig[tx + (512 * ty)].r = Convert.ToByte(tcol.r / 2);
                        TEX_debugtext_B_orig[tx + (512 * ty)].g = Convert.ToByte(tcol.g / 2);
                        TEX_debugtext_B_orig[tx + (512 * ty)].b = Convert.ToByte(tcol.b + 0);
                    }
                    if (oy > 334)
                    {
                        TEX_debugtext_B_orig[tx + (512 * ty)].r = (byte)(tcol.r / 1.5f);
                        TEX_debugtext_B_orig[tx + (512 * ty)].g = (byte)(tcol.g / 1.5f);
                        TEX_debugtext_B_orig[tx + (512 * ty)].b = Convert.ToByte(tcol.b + 0);
                    }
                    TEX_debugtext_B_orig[tx + (512 * ty)].a = tcol.a;
                }
            }
            TEX_debugtext_B = new Texture2D(512, 512, TextureFormat.RGBA32, true);
            TEX_debugtext_B.SetPixels32(TEX_debugtext_B_orig);
            for (int ax = 0; ax < 16; ax++)
            {
                // The RSB_SETTINGS names are drawn in light blue with the same 30-pixel spacing as
                // panel A.
                jprint_border_debugB(16, (42 + (ax * 30)), 6, RSB_SETTINGS[ax], new Color(0.8f, 0.8f, 1.0f), new Color(0.0f, 0.0f, 0.0f));
            }
            // Same read-back as panel A, so the array holds the tinted background plus the names.
            for (ty = 0; ty < 512; ty++)
            {
                for (tx = 0; tx < 512; tx++)
                {
                    tcol = TEX_debugtext_B.GetPixel(tx, ty);
                    TEX_debugtext_B_orig[tx + (512 * ty)].r = tcol.r;
                    TEX_debugtext_B_orig[tx + (512 * ty)].g = tcol.g;
                    TEX_debugtext_B_orig[tx + (512 * ty)].b = tcol.b;
                    TEX_debugtext_B_orig[tx + (512 * ty)].a = tcol.a;
                }
            }

            TEX_debugtext_B.wrapMode = TextureWrapMode.Clamp;
            TEX_debugtext_B.filterMode = FilterMode.Trilinear;
            TEX_debugtext_B.Apply(true);

            GO_debugtext_B = new GameObject();
            GO_debugtext_B.name = "GO_DebugTextB";
            ME_debugtext_B = new Mesh();
            // hard-coded vertices && uvs && tris
            VX_debugtext_B = new Vector3[4];
            UV_debugtext_B = new Vector2[4];
            TRIS_debugtext_B = new int[6];

            VX_debugtext_B[0] = new Vector3(0.000f, 0.000f, 0.000f);
            VX_debugtext_B[1] = new Vector3(1.000f, 0.000f, 0.000f);
            VX_debugtext_B[2] = new Vector3(1.000f, 1.000f, 0.000f);
            VX_debugtext_B[3] = new Vector3(0.000f, 1.000f, 0.000f);

            UV_debugtext_B[0] = new Vector2(0.000f, 0.000f);
            UV_debugtext_B[1] = new Vector2(1.000f, 0.000f);
            UV_debugtext_B[2] = new Vector2(1.000f, 1.000f);
            UV_debugtext_B[3] = new Vector2(0.000f, 1.000f);

            TRIS_debugtext_B[0] = 2; //the order of the verteces in 
            TRIS_debugtext_B[1] = 1; //the tri-array is important, otherwise
            TRIS_debugtext_B[2] = 0; //the created plain renders inverted
            TRIS_debugtext_B[3] = 3;
            TRIS_debugtext_B[4] = 2;
            TRIS_debugtext_B[5] = 0;

            ME_debugtext_B.name = "ME_debugtext_B";
            ME_debugtext_B.vertices = VX_debugtext_B;
            ME_debugtext_B.uv = UV_debugtext_B;
            ME_debugtext_B.triangles = TRIS_debugtext_B;

            MF_debugtext_B = GO_debugtext_B.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_debugtext_B.mesh = ME_debugtext_B;
            MR_debugtext_B = GO_debugtext_B.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MR_debugtext_B.material.shader = Shader.Find("Unlit/Transparent Cutout");
            MR_debugtext_B.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_debugtext_B.material.mainTexture = TEX_debugtext_B;
            MR_debugtext_B.material.color = Color.white;
            // Panel B is turned 180 degrees and placed at -z.
            GO_debugtext_B.transform.rotation = Quaternion.Euler(0, 180, 0);
            GO_debugtext_B.transform.position = new Vector3(0.500f, 1.0000f, -1.000f);
            GO_debugtext_B.SetActive(true);

            // create debugtext C
            TEX_debugtext_C_orig = new Color32[512 * 512];
            // The statistics panel starts fully transparent and only receives text.
            for (ty = 0; ty < 512; ty++)
            {
                for (tx = 0; tx < 512; tx++)
                {
                    TEX_debugtext_C_orig[tx + (512 * ty)].r = 0;
                    TEX_debugtext_C_orig[tx + (512 * ty)].g = 0;
                    TEX_debugtext_C_orig[tx + (512 * ty)].b = 0;
                    TEX_debugtext_C_orig[tx + (512 * ty)].a = 0;
                }
            }
            TEX_debugtext_C = new Texture2D(512, 512, TextureFormat.RGBA32, true);
            TEX_debugtext_C.SetPixels32(TEX_debugtext_C_orig);
            // Layout cursor: ty is the text row in pixels. Labels start at x 150 and values at x
            // 250.
            ty = 60;
            jprint_border_debugC_pal(150, ty, 5, "Statistics", new Color(1f, 1f, 1f));
            ix = 150;
            jx = ix + 100;

            ty = ty + 55;
            jprint_border_debugC_pal(ix, ty, 4, "Trees destroyed", new Color(0.7f, 1f, 0.7f));
            ty = ty + 20;
            jprint_border_debugC(ix, ty, 6, "By player:", new Color(0.3f, 0.9f, 0.3f), new Color(0.1f, 0.4f, 0.1f));
            // Each value line shows the total, already updated above, and the count from the last
            // mission alone.
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_TreesDestroyed_Player + " /  In last mission: " + TN_Menu.TreesDestroyed_Player, new Color(0.3f, 0.9f, 0.3f), new Color(0.1f, 0.4f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "By enemies:", new Color(0.3f, 0.9f, 0.3f), new Color(0.1f, 0.4f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_TreesDestroyed_Enemies + " /  In last mission: " + TN_Menu.TreesDestroyed_Enemies, new Color(0.3f, 0.9f, 0.3f), new Color(0.1f, 0.4f, 0.1f));

            ty = ty + 16;
            ty = ty + 20;
            jprint_border_debugC_pal(ix, ty, 4, "Kills", new Color(1f, 0.7f, 0.7f));
            ty = ty + 20;
            jprint_border_debugC(ix, ty, 6, "Pirate:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Pirate + " /  In last mission: " + TN_Menu.Killed_Pirate, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Captain:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Captain + " /  In last mission: " + TN_Menu.Killed_Captain, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Heg.Scout:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Hegemony_Scout + " /  In last mission: " + TN_Menu.Killed_Hegemony_Scout, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Heg.Normal:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Hegemony_Normal + " /  In last mission: " + TN_Menu.Killed_Hegemony_Normal, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Heg.Heavy:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Hegemony_Heavy + " /  In last mission: " + TN_Menu.Killed_Hegemony_Heavy, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Heg.Clone:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Hegemony_Clone + " /  In last mission: " + TN_Menu.Killed_Hegemony_Clone, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Heg.Clone 2:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Hegemony_Clone_Mk2 + " /  In last mission: " + TN_Menu.Killed_Hegemony_Clone_Mk2, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Heg.Clone 3:", new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_Killed_Hegemony_Clone_Mk3 + " /  In last mission: " + TN_Menu.Killed_Hegemony_Clone_Mk3, new Color(0.9f, 0.3f, 0.3f), new Color(0.4f, 0.1f, 0.1f));
            ty = ty + 16;
        
            ty = ty + 20;
            jprint_border_debugC_pal(ix, ty, 4, "Missionstats", new Color(0.7f, 0.7f, 1f));
            ty = ty + 20;
            jprint_border_debugC(ix, ty, 6, "Missions played:", new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            jprint_border_debugC(jx, ty, 6, "Total: "+ TN_Menu.Total_MissionsPlayed, new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Missions won:", new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            // The success note appears only when the last mission counted a win.
            if (TN_Menu.MissionsWon == 0)
            {
                jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_MissionsWon, new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            }
            else
            {
                jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_MissionsWon + " /  Last mission was a success!", new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            }
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Missions time:", new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            int zh, zm, zs;
            string zms, zss;
            // Hours, minutes and seconds by integer division. Example: 3725 s gives 1, 2 and 5,
            // printed as 1:02:05. Minutes and seconds get a leading 0 below 10; hours do not.
            zh = TN_Menu.PlaytimeInSec / 3600;
            zm = (TN_Menu.PlaytimeInSec - (zh * 3600)) / 60;
            zs = TN_Menu.PlaytimeInSec - ((zh * 3600) + (zm * 60));
            zss = "";
            if (zs < 10) zss = "0";
            zms = "";
            if (zm < 10) zms = "0";
            int azh, azm, azs;
            string a2s, a2m;

            azh = TN_Menu.Total_PlaytimeInSec / 3600;
            azm = (TN_Menu.Total_PlaytimeInSec - (azh * 3600)) / 60;
            azs = TN_Menu.Total_PlaytimeInSec - ((azh * 3600) + (azm * 60));
            a2s = "";
            if (azs < 10) a2s = "0";
            a2m = "";
            if (azm < 10) a2m = "0";
            // A mission time of 0 leaves out the last-mission part.
            if (TN_Menu.PlaytimeInSec == 0)
            {
                jprint_border_debugC(jx, ty, 6, "Total: " + azh + ":" + a2m + azm + ":" + a2s + azs, new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            }
            else
            {
                jprint_border_debugC(jx, ty, 6, "Total: " + azh + ":" + a2m + azm + ":" + a2s + azs + " /  In last mission: "+zh+":"+zms+zm+":"+zss+zs, new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            }
            ty = ty + 16;
            jprint_border_debugC(ix, ty, 6, "Player deaths:", new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            // A death in the last mission adds the note after the total.
            if (TN_Menu.PlayerDeaths == 0)
            {
                jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_PlayerDeaths, new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            }
            else
            {
                jprint_border_debugC(jx, ty, 6, "Total: " + TN_Menu.Total_PlayerDeaths + " /  Last mission ended by death!", new Color(0.3f, 0.3f, 0.9f), new Color(0.1f, 0.1f, 0.4f));
            }
            ty = ty + 16;


            // Apply comes after all drawing, so the upload includes the text.
            TEX_debugtext_C.wrapMode = TextureWrapMode.Clamp;
            TEX_debugtext_C.filterMode = FilterMode.Trilinear;
            TEX_debugtext_C.Apply(true);

            GO_debugtext_C = new GameObject();
            GO_debugtext_C.name = "GO_DebugTextC";
            ME_debugtext_C = new Mesh();
            // hard-coded vertices && uvs && tris
            VX_debugtext_C = new Vector3[4];
            UV_debugtext_C = new Vector2[4];
            TRIS_debugtext_C = new int[6];

            VX_debugtext_C[0] = new Vector3(0.000f, 0.000f, 0.000f);
            VX_debugtext_C[1] = new Vector3(1.000f, 0.000f, 0.000f);
            VX_debugtext_C[2] = new Vector3(1.000f, 1.000f, 0.000f);
            VX_debugtext_C[3] = new Vector3(0.000f, 1.000f, 0.000f);

            UV_debugtext_C[0] = new Vector2(0.000f, 0.000f);
            UV_debugtext_C[1] = new Vector2(1.000f, 0.000f);
            UV_debugtext_C[2] = new Vector2(1.000f, 1.000f);
            UV_debugtext_C[3] = new Vector2(0.000f, 1.000f);

            TRIS_debugtext_C[0] = 2; //the order of the verteces in 
            TRIS_debugtext_C[1] = 1; //the tri-array is important, otherwise
            TRIS_debugtext_C[2] = 0; //the created plain renders inverted
            TRIS_debugtext_C[3] = 3;
            TRIS_debugtext_C[4] = 2;
            TRIS_debugtext_C[5] = 0;

            ME_debugtext_C.name = "ME_debugtext_C";
            ME_debugtext_C.vertices = VX_debugtext_C;
            ME_debugtext_C.uv = UV_debugtext_C;
            ME_debugtext_C.triangles = TRIS_debugtext_C;

            MF_debugtext_C = GO_debugtext_C.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_debugtext_C.mesh = ME_debugtext_C;
            MR_debugtext_C = GO_debugtext_C.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MR_debugtext_C.material.shader = Shader.Find("Unlit/Transparent Cutout");
            MR_debugtext_C.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_debugtext_C.material.mainTexture = TEX_debugtext_C;
            MR_debugtext_C.material.color = Color.white;
            GO_debugtext_C.transform.rotation = Quaternion.Euler(0, 0, 0);
            // Panel C sits at +z with no rotation.
            GO_debugtext_C.transform.position = new Vector3(-0.50f, 1.00f, 1.00f);
            GO_debugtext_C.SetActive(true);

            // generate floor
            GO_floor = new GameObject();
            GO_floor.name = "GO_floor";
            ME_floor = new Mesh();
            // hard-coded vertices && uvs && tris
            VX_floor = new Vector3[(20)];
            UV_floor = new Vector2[(20)];
            TRIS_floor = new int[(30)];
            // Vertices 0 to 3 form the 1 by 1 top face at y 0. Four side faces follow, each 0.1
            // deep, for 20 vertices and 30 indices.
            VX_floor[0] = new Vector3(-0.5f, 0.00f, -0.5f); //vertex 1
            VX_floor[1] = new Vector3(0.5f, 0.00f, -0.5f); //vertex 2
            VX_floor[2] = new Vector3(0.5f, 0.00f, 0.5f); //vertex 3
            VX_floor[3] = new Vector3(-0.5f, 0.00f, 0.5f); //vertex 4

            UV_floor[0] = new Vector2(0.00f, 0.00f); //u = vertex 1
            UV_floor[1] = new Vector2(1.00f, 0.00f); //so uv index 0 is belonging to vertex index 0
            UV_floor[2] = new Vector2(1.00f, 1.00f); //etc
            UV_floor[3] = new Vector2(0.00f, 1.00f);

            TRIS_floor[0] = 2; //the order of the verteces in 
            TRIS_floor[1] = 1; //the tri-array is important, otherwise
            TRIS_floor[2] = 0; //the created plain renders inverted
            TRIS_floor[3] = 3;
            TRIS_floor[4] = 2;
            TRIS_floor[5] = 0;

            // Each side reuses two top corners and adds two at y -0.1. Its UVs span only 0.04 of
            // the texture across the depth.
            VX_floor[4] = new Vector3(-0.5f, 0.00f, -0.5f);
            VX_floor[5] = new Vector3(0.5f, 0.00f, -0.5f);
            VX_floor[6] = new Vector3(0.5f, -0.10f, -0.5f);
            VX_floor[7] = new Vector3(-0.5f, -0.10f, -0.5f);
            UV_floor[4] = new Vector2(1.00f, 0.00f);
            UV_floor[5] = new Vector2(0.00f, 0.00f);
            UV_floor[6] = new Vector2(0.00f, 0.04f);
            UV_floor[7] = new Vector2(1.00f, 0.04f);
            TRIS_floor[6] = 4;
            TRIS_floor[7] = 5;
            TRIS_floor[8] = 6;
            TRIS_floor[9] = 4;
            TRIS_floor[10] = 6;
            TRIS_floor[11] = 7;
            VX_floor[8] = new Vector3(-0.5f, 0.00f, -0.5f);
            VX_floor[9] = new Vector3(-0.5f, 0.00f, 0.5f);
            VX_floor[10] = new Vector3(-0.5f, -0.10f, 0.5f);
            VX_floor[11] = new Vector3(-0.5f, -0.10f, -0.5f);
            UV_floor[8] = new Vector2(0.00f, 1.00f);
            UV_floor[9] = new Vector2(0.00f, 0.00f);
            UV_floor[10] = new Vector2(0.04f, 0.00f);
            UV_floor[11] = new Vector2(0.04f, 1.00f);
            TRIS_floor[12] = 10;
            TRIS_floor[13] = 9;
            TRIS_floor[14] = 8;
            TRIS_floor[15] = 11;
            TRIS_floor[16] = 10;
            TRIS_floor[17] = 8;
            VX_floor[12] = new Vector3(-0.5f, 0.00f, 0.5f);
            VX_floor[13] = new Vector3(0.5f, 0.00f, 0.5f);
            VX_floor[14] = new Vector3(0.5f, -0.10f, 0.5f);
            VX_floor[15] = new Vector3(-0.5f, -0.10f, 0.5f);
            UV_floor[12] = new Vector2(0.00f, 0.00f);
            UV_floor[13] = new Vector2(1.00f, 0.00f);
            UV_floor[14] = new Vector2(1.00f, 0.04f);
            UV_floor[15] = new Vector2(0.00f, 0.04f);
            TRIS_floor[18] = 14;
            TRIS_floor[19] = 13;
            TRIS_floor[20] = 12;
            TRIS_floor[21] = 15;
            TRIS_floor[22] = 14;
            TRIS_floor[23] = 12;
            VX_floor[16] = new Vector3(0.5f, 0.00f, -0.5f);
            VX_floor[17] = new Vector3(0.5f, 0.00f, 0.5f);
            VX_floor[18] = new Vector3(0.5f, -0.10f, 0.5f);
            VX_floor[19] = new Vector3(0.5f, -0.10f, -0.5f);
            UV_floor[16] = new Vector2(0.00f, 0.00f);
            UV_floor[17] = new Vector2(0.00f, 1.00f);
            UV_floor[18] = new Vector2(0.04f, 1.00f);
            UV_floor[19] = new Vector2(0.04f, 0.00f);
            TRIS_floor[24] = 16;
            TRIS_floor[25] = 17;
            TRIS_floor[26] = 18;
            TRIS_floor[27] = 16;
            TRIS_floor[28] = 18;
            TRIS_floor[29] = 19;


            ME_floor.name = "ME_floor";
            ME_floor.vertices = VX_floor;
            ME_floor.uv = UV_floor;
            ME_floor.triangles = TRIS_floor;

            MF_floor = GO_floor.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_floor.mesh = ME_floor;
            MR_floor = GO_floor.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            // The floor uses the plain Unlit/Texture shader with no transparency, unlike the
            // panels.
            MR_floor.material.shader = Shader.Find("Unlit/Texture");
            MR_floor.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_floor.material.mainTexture = TEX_floor_map;
            MR_floor.material.color = Color.white;
            GO_floor.SetActive(true);

            // generate laser "pointer-view-helper"
            GO_laser_pointer = new GameObject();
            GO_laser_pointer.name = "GO_laser_pointer";
            ME_laser_pointer = new Mesh();
            // dynamic vertices && uvs && tris ... to make this a circle
            laser_pointer_ecken = 12;
            // 13 rings of 2 vertices give 26 vertices, and 12 segments of 2 triangles give 72
            // indices.
            VX_laser_pointer = new Vector3[2 * (laser_pointer_ecken + 1)];
            UV_laser_pointer = new Vector2[2 * (laser_pointer_ecken + 1)];
            TRIS_laser_pointer = new int[6 * laser_pointer_ecken];

            for (i = 0; i <= laser_pointer_ecken; i++)
            {
                float part;
                float radi, py, pz;
                float rad = 0.0042f;
                // Example: i 3 gives part 0.25 and angle pi/2, so the ring point is (0.0042, about
                // 0). i 12 returns to the position of i 0.
                part = (float)i / (float)laser_pointer_ecken;
                radi = 6.283185f * part;
                py = rad * Mathf.Sin(radi);
                pz = rad * Mathf.Cos(radi);
                VX_laser_pointer[(i * 2) + 0] = new Vector3(py, pz, 0.00f);
                VX_laser_pointer[(i * 2) + 1] = new Vector3(py, pz, 1.00f);
                UV_laser_pointer[(i * 2) + 0] = new Vector2(part, 0.00f);
                // Each ring has one vertex at z 0 and one at z 1, and v runs from 0 to 100 along
                // the tube.
                UV_laser_pointer[(i * 2) + 1] = new Vector2(part, 100.00f);
                // indices for tris
                int temp_i = i + 1;
                // Segment i joins ring i and ring i + 1. Example: i 0 gives triangles (3, 2, 0)
                // and (1, 3, 0). The last ring has no segment after it.
                if (i < laser_pointer_ecken)
                {
                    TRIS_laser_pointer[(i * 6) + 0] = 1 + (temp_i * 2);
                    TRIS_laser_pointer[(i * 6) + 1] = 0 + (temp_i * 2);
                    TRIS_laser_pointer[(i * 6) + 2] = 0 + (i * 2);
                    TRIS_laser_pointer[(i * 6) + 3] = 1 + (i * 2);
                    TRIS_laser_pointer[(i * 6) + 4] = 1 + (temp_i * 2);
                    TRIS_laser_pointer[(i * 6) + 5] = 0 + (i * 2);
                }
            }

            ME_laser_pointer.name = "ME_laser_pointer";
            ME_laser_pointer.vertices = VX_laser_pointer;
            ME_laser_pointer.uv = UV_laser_pointer;
            ME_laser_pointer.triangles = TRIS_laser_pointer;

            MF_laser_pointer = GO_laser_pointer.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_laser_pointer.mesh = ME_laser_pointer;
            MR_laser_pointer = GO_laser_pointer.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MR_laser_pointer.material.shader = Shader.Find("Unlit/Transparent");
            MR_laser_pointer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_laser_pointer.material.mainTexture = TEX_laser_pointer;
            MR_laser_pointer.material.color = Color.white;

            GO_laser_pointer.SetActive(true);

            uv_shift_laser_pointer = 0.0f;
            uv_shift_laser_pointerB = 0.17f;

            // The preview texture takes the shaded 512 by 512 image built from the terrain.
            TEX_preview = new Texture2D(512, 512, TextureFormat.RGBA32, true);
            TEX_preview.SetPixels32(TEX_preview_orig);

            TEX_preview.wrapMode = TextureWrapMode.Clamp;
            TEX_preview.filterMode = FilterMode.Trilinear;
            TEX_preview.Apply(true);

            GO_preview = new GameObject();
            GO_preview.name = "GO_Preview";
            ME_preview = new Mesh();
            // dynamic vertices && uvs && tris
            VX_preview = new Vector3[(129 * 129)];
            UV_preview = new Vector2[(129 * 129)];
            TRIS_preview = new int[128 * 128 * 6];

            for (j = 0; j < 129; j++)
            {
                for (i = 0; i < 129; i++)
                {
                    idx = i + (129 * j);
                    // x and z run from -0.5 to 0.5, and y is the height above the lowest sample
                    // divided by 2048. Example: height 100 with minimum -20 gives 120 / 2048,
                    // about 0.059.
                    VX_preview[idx] = new Vector3((((float)i) / 128) - 0.500f, (terrain_high[idx] - my_y_min) / 2048, (((float)j) / 128) - 0.500f);
                    UV_preview[idx] = new Vector2((((float)i) / 128), (((float)j) / 128));
                }
            }
            for (j = 0; j < 128; j++)
            {
                for (i = 0; i < 128; i++)
                {
                    // Quad (i, j) uses vertices idx, idx + 1, idx + 129 and idx + 130, where 129
                    // is the row width.
                    idx = i + (129 * j);
                    TRIS_preview[((i + (128 * j)) * 6) + 0] = idx + 129; //the order of the verteces in 
                    TRIS_preview[((i + (128 * j)) * 6) + 1] = idx + 1; // the tri-array is important, otherwise
                    TRIS_preview[((i + (128 * j)) * 6) + 2] = idx; // the created plain renders inverted
                    TRIS_preview[((i + (128 * j)) * 6) + 3] = idx + 129;
                    TRIS_preview[((i + (128 * j)) * 6) + 4] = idx + 130;
                    TRIS_preview[((i + (128 * j)) * 6) + 5] = idx + 1;
                }
            }

            ME_preview.name = "ME_preview";
            ME_preview.vertices = VX_preview;
            ME_preview.uv = UV_preview;
            ME_preview.triangles = TRIS_preview;

            MF_preview = GO_preview.AddComponent(typeof(MeshFilter)) as MeshFilter;
            MF_preview.mesh = ME_preview;
            MR_preview = GO_preview.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MR_preview.material.shader = Shader.Find("Unlit/Texture");
            MR_preview.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            MR_preview.material.mainTexture = TEX_preview;
            MR_preview.material.color = Color.white;
            // The preview sits at x 1 and y 0.85, on the same side as the title panel.
            GO_preview.transform.position = new Vector3(1.000f, 0.85f, 0.000f);
            GO_preview.SetActive(true);


            // generate help screen
            HELP_SCREEN_VX = new Vector3[(4)];
            HELP_SCREEN_UV = new Vector2[(4)];
            int[] TRIS = new int[(6)];
            {
                // The help quad is 0.6 by 0.6 and centred on its origin.
                float gm_rad = 0.3f;
                HELP_SCREEN_VX[0] = new Vector3(-gm_rad, -gm_rad, 0.00f); //vertex 1
                HELP_SCREEN_VX[1] = new Vector3(gm_rad, -gm_rad, 0.00f); //vertex 2
                HELP_SCREEN_VX[2] = new Vector3(gm_rad, gm_rad, 0.00f); //vertex 3
                HELP_SCREEN_VX[3] = new Vector3(-gm_rad, gm_rad, 0.00f); //vertex 4

                HELP_SCREEN_UV[0] = new Vector2(0.00f, 0.00f); //u = vertex 1
                HELP_SCREEN_UV[1] = new Vector2(1.00f, 0.00f); //so uv index 0 is belonging to vertex index 0
                HELP_SCREEN_UV[2] = new Vector2(1.00f, 1.00f); //etc
                HELP_SCREEN_UV[3] = new Vector2(0.00f, 1.00f);

                TRIS[0] = 2; //the order of the verteces in 
                TRIS[1] = 1; //the tri-array is important, otherwise
                TRIS[2] = 0; //the created plain renders inverted
                TRIS[3] = 3;
                TRIS[4] = 2;
                TRIS[5] = 0;

                HELP_SCREEN_MESH = new Mesh();
                HELP_SCREEN_MESH.name = "HELP_SCREEN";
                HELP_SCREEN_MESH.vertices = HELP_SCREEN_VX;
                HELP_SCREEN_MESH.uv = HELP_SCREEN_UV;
                HELP_SCREEN_MESH.triangles = TRIS;

                // HELP_SCREEN_TEX_ORIG is a shared scratch image. Each page is drawn into it and
                // copied into its own texture by SetPixels before the buffer is refilled, so the
                // order of fill, draw and SetPixels must be kept.
                HELP_SCREEN_TEX_ORIG = new Color[(512 * 512)];
                for (i = 0; i < (512 * 512); i++)
                {
                    HELP_SCREEN_TEX_ORIG[i] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                }
                {
                    // gn_fy is the height of font 4 and serves as the line spacing on page 1.
                    int gn_fy = tnbitmapheight[4];

                    jprint_border_HSCR_pal(256, 360, 4, "for HELP press", new Color(0.9f, 0.9f, 0.9f), true);
                    jprint_border_HSCR_pal(256, 360 + gn_fy, 4, "F1 on keyboard", new Color(0.9f, 0.9f, 0.9f), true);
                    jprint_border_HSCR_pal(256, 360 + (gn_fy * 2), 4, "Y on Xbox controller", new Color(0.9f, 0.9f, 0.9f), true);
                    jprint_border_HSCR_pal(256, 360 + (gn_fy * 3), 4, "A on left Index controller", new Color(0.9f, 0.9f, 0.9f), true);
                    jprint_border_HSCR_pal(256, 360 + (gn_fy * 4), 4, "Grip on left Vive controller", new Color(0.9f, 0.9f, 0.9f), true);
                    // The last line uses font 3 with an outline colour and sits 4 pixels below the
                    // lines above.
                    jprint_border_HSCR(256, (360 + (gn_fy * 5) + 4), 3, "press HELP for next page, disable this message in settings", new Color(0.9f, 0.9f, 0.9f), new Color(0.2f, 0.2f, 0.2f), true);

                    HELP_SCREEN_TEX_PAGE1 = new Texture2D(512, 512, TextureFormat.RGBA32, false);
                    // Like every help page, it is built without mipmaps and filtered bilinearly.
                    HELP_SCREEN_TEX_PAGE1.SetPixels(HELP_SCREEN_TEX_ORIG);

                    HELP_SCREEN_TEX_PAGE1.wrapMode = TextureWrapMode.Clamp;
                    HELP_SCREEN_TEX_PAGE1.filterMode = FilterMode.Bilinear;
                    HELP_SCREEN_TEX_PAGE1.Apply(false);

                    // Cleared again for page 2, which carries only a loading notice.
                    for (i = 0; i < (512 * 512); i++)
                    {
                        HELP_SCREEN_TEX_ORIG[i] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    }
                    jprint_border_HSCR_pal(256, 420, 5, "Loading... Please wait", new Color(0.9f, 0.9f, 0.9f), true);
                    HELP_SCREEN_TEX_PAGE2 = new Texture2D(512, 512, TextureFormat.RGBA32, false);
                    HELP_SCREEN_TEX_PAGE2.SetPixels(HELP_SCREEN_TEX_ORIG);

                    HELP_SCREEN_TEX_PAGE2.wrapMode = TextureWrapMode.Clamp;
                    HELP_SCREEN_TEX_PAGE2.filterMode = FilterMode.Bilinear;
                    HELP_SCREEN_TEX_PAGE2.Apply(false);

                    // Page 3 starts from the TEX_HELP_1 image instead of an empty buffer.
                    for (ty = 0; ty < 512; ty++)
                    {
                        for (tx = 0; tx < 512; tx++)
                        {
                            i = (ty * 512) + tx;
                            HELP_SCREEN_TEX_ORIG[i] = TEX_HELP_1.GetPixel(tx, ty);
                        }
                    }
                    Color gn_ul1 = new Color(0.7f, 0.7f, 0.7f);
                    Color gn_ub1 = new Color(0.2f, 0.2f, 0.2f);
                    {
                        int gn_fx, gn_dx;
                        // gn_fx is the height of font 6 and the line step on pages 3 to 5; gn_dx
                        // is the left margin. gn_fy is set to 50 but only used later, as an x
                        // position.
                        gn_fx = tnbitmapheight[6];
                        gn_fy = 50;
                        gn_dx = 32;
                        ty = 5;
                        jprint_border_HSCR_pal(256, (ty + (gn_fx * 0)), 4, "About this project", new Color(0.9f, 0.9f, 0.9f), true);
                        // ty adds 28 after each heading while gn_fx keeps counting lines across
                        // sections, so both heading and body rows move down.
                        ty = ty + 28;
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 0)), 6, "UNIVTN is an unofficial noncommercial fan-project that reimplements parts", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 1)), 6, "of the 1996 classic DOS game \"Terra Nova: Strike Force Centauri\".", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 2)), 6, "More information including installation guide, full credits and legal stuff", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 3)), 6, "can be found on   https://univtn.example", gn_ul1, gn_ub1, false);

                        ty = ty + 28;
                        jprint_border_HSCR_pal(256, (ty + (gn_fx * 4)), 4, "General information", new Color(0.9f, 0.9f, 0.9f), true);
                        ty = ty + 28;
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 4)), 6, "Since this project was written with support for VR in mind menues are", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 5)), 6, "part of the 3D environment. Turn around to find the settings menue, the", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 6)), 6, "scenary builder and some statistics. Press HELP for next page.", gn_ul1, gn_ub1, false);

                        ty = ty + 28;
                        jprint_border_HSCR_pal(256, (ty + (gn_fx * 7)), 4, "Keyboard & Mouse", new Color(0.9f, 0.9f, 0.9f), true);
                        ty = ty + 28;
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 7)), 6, "Mouse = Look and Turn", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 8)), 6, "Mouse Left Button = Click on Settings Screens", gn_ul1, gn_ub1, false);

                        // Skipped multiples of gn_fx, such as 9, 13 and 17, leave blank lines
                        // between groups.
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 10)), 6, "W/S = Forward/Backward", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 11)), 6, "A/D = Sidestep Left/Right", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 12)), 6, "C = Recenter Position & View", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 14)), 6, "Space/Backspace = Select Next/Previous Map", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 15)), 6, "Q/E = Rotate Map", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 16)), 6, "Return = Start Mission", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 18)), 6, "F1 = Help", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 19)), 6, "F10 = Screenshot", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 20)), 6, "ESC = Exit", gn_ul1, gn_ub1, false);

                        HELP_SCREEN_TEX_PAGE3 = new Texture2D(512, 512, TextureFormat.RGBA32, false);
                        HELP_SCREEN_TEX_PAGE3.SetPixels(HELP_SCREEN_TEX_ORIG);

                        HELP_SCREEN_TEX_PAGE3.wrapMode = TextureWrapMode.Clamp;
                        HELP_SCREEN_TEX_PAGE3.filterMode = FilterMode.Bilinear;
                        HELP_SCREEN_TEX_PAGE3.Apply(false);




                        // Page 4 starts from TEX_HELP_2.
                        for (ty = 0; ty < 512; ty++)
                        {
                            for (tx = 0; tx < 512; tx++)
                            {
                                i = (ty * 512) + tx;
                                HELP_SCREEN_TEX_ORIG[i] = TEX_HELP_2.GetPixel(tx, ty);
                            }
                        }

                        jprint_border_HSCR_pal(256, (5), 4, "Xbox Controller", new Color(0.9f, 0.9f, 0.9f), true);

                        gn_fx = tnbitmapheight[6];
                        gn_fy = 50;
                        gn_dx = 32;
                        ty = 32;
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 0)), 6, "LS", gn_ul1, gn_ub1, true);
                        // Short key names go at x 32 and their descriptions at x 50, held in
                        // gn_fy, on the same line.
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 0)), 6, "Up/Down = Forward/Backward, Left/Right = Sidestep Left/Right", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 1)), 6, "RS", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 1)), 6, "Up/Down = Look Up/Down, Left/Right = Turn Left/Right", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 3)), 6, "RT", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 3)), 6, "Click on Settings Screens", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 5)), 6, "DP", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 5)), 6, "Left/Right = Rotate Map, Down = Recenter Position", gn_ul1, gn_ub1, false);


                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 7)), 6, "A", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 7)), 6, "Start Mission", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 8)), 6, "B", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 8)), 6, "Select Next Map", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 9)), 6, "X", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 9)), 6, "Select Previous Map", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 10)), 6, "Y", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 10)), 6, "Help", gn_ul1, gn_ub1, false);

                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 12)), 6, "H", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 12)), 6, "Exit", gn_ul1, gn_ub1, false);


                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 13)), 6, "M", gn_ul1, gn_ub1, true);
                        jprint_border_HSCR(gn_fy, (ty + (gn_fx * 13)), 6, "Steam Menue", gn_ul1, gn_ub1, false);

                        HELP_SCREEN_TEX_PAGE4 = new Texture2D(512, 512, TextureFormat.RGBA32, false);
                        HELP_SCREEN_TEX_PAGE4.SetPixels(HELP_SCREEN_TEX_ORIG);
                        HELP_SCREEN_TEX_PAGE4.wrapMode = TextureWrapMode.Clamp;
                        HELP_SCREEN_TEX_PAGE4.filterMode = FilterMode.Bilinear;
                        HELP_SCREEN_TEX_PAGE4.Apply(false);




                        // Page 5 starts from TEX_HELP_3.
                        for (ty = 0; ty < 512; ty++)
                        {
                            for (tx = 0; tx < 512; tx++)
                            {
                                i = (ty * 512) + tx;
                                HELP_SCREEN_TEX_ORIG[i] = TEX_HELP_3.GetPixel(tx, ty);
                            }
                        }

                        jprint_border_HSCR_pal(256, (5), 4, "Index Controller", new Color(0.9f, 0.9f, 0.9f), true);


                        gn_fx = tnbitmapheight[6];
                        gn_fy = 50;
                        gn_dx = 32;
                        ty = 32;
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 0)), 6, "VR Headset = Look and Turn", gn_ul1, gn_ub1, false);
                        jprint_border_HSCR(gn_dx, (ty + (gn_fx * 1)), 6, "VR Headset = Roomscale Movement", gn_ul1, gn_ub1, false);
                        {
                            jprint_border_HSCR(gn_dx, (ty + (gn_fx * 3)), 6, "Right Stick: Left/Right = Select Previous/Next Map", gn_ul1, gn_ub1, false);
                            jprint_border_HSCR(gn_dx, (ty + (gn_fx * 4)), 6, "Right A: Start Mission", gn_ul1, gn_ub1, false);
                            jprint_border_HSCR(gn_dx, (ty + (gn_fx * 5)), 6, "Right Trigger: Click on Settings Screens", gn_ul1, gn_ub1, false);

                            jprint_border_HSCR(gn_dx, (ty + (gn_fx * 7)), 6, "Left Stick: Left/Right = Rotate Map", gn_ul1, gn_ub1, false);
                            jprint_border_HSCR(gn_dx, (ty + (gn_fx * 8)), 6, "Left B: Help", gn_ul1, gn_ub1, false);
                            jprint_border_HSCR(gn_dx, (ty + (gn_fx * 9)), 6, "Left Trigger Above Head: Exit", gn_ul1, gn_ub1, false);
                        }

                        {
                            gn_ul1 = new Color(0.5f, 0.5f, 0.5f);
                            // A second column 150 pixels right of the margin holds the matching
                            // names. This group is drawn in a darker grey.
                            int gn_dx2 = gn_dx + 150;

                            {
                                jprint_border_HSCR(gn_dx, (ty + (gn_fx * 11)), 6, "VIVE Controller Touchpad", gn_ul1, gn_ub1, false);
                                jprint_border_HSCR(gn_dx2, (ty + (gn_fx * 11)), 6, "= Index Controller Stick", gn_ul1, gn_ub1, false);

                                jprint_border_HSCR(gn_dx, (ty + (gn_fx * 12)), 6, "VIVE Controller Grip", gn_ul1, gn_ub1, false);
                                jprint_border_HSCR(gn_dx2, (ty + (gn_fx * 12)), 6, "= Index Controller A", gn_ul1, gn_ub1, false);

                                jprint_border_HSCR(gn_dx, (ty + (gn_fx * 13)), 6, "VIVE Controller Menue", gn_ul1, gn_ub1, false);
                                jprint_border_HSCR(gn_dx2, (ty + (gn_fx * 13)), 6, "= Index Controller B", gn_ul1, gn_ub1, false);

                                jprint_border_HSCR(gn_dx, (ty + (gn_fx * 14)), 6, "VIVE Controller Trigger", gn_ul1, gn_ub1, false);
                                jprint_border_HSCR(gn_dx2, (ty + (gn_fx * 14)), 6, "= Index Controller Trigger", gn_ul1, gn_ub1, false);
                            }
                        }

                        HELP_SCREEN_TEX_PAGE5 = new Texture2D(512, 512, TextureFormat.RGBA32, false);
                        HELP_SCREEN_TEX_PAGE5.SetPixels(HELP_SCREEN_TEX_ORIG);

                        HELP_SCREEN_TEX_PAGE5.wrapMode = TextureWrapMode.Clamp;
                        HELP_SCREEN_TEX_PAGE5.filterMode = FilterMode.Bilinear;
                        HELP_SCREEN_TEX_PAGE5.Apply(false);

                        // The help quad shows page 1 first; the other pages wait in their own
                        // textures.
                        HELP_SCREEN = new GameObject("GO_HELP_SCREEN");
                        HELP_SCREEN.AddComponent(typeof(MeshFilter));
                        HELP_SCREEN.GetComponent<MeshFilter>().mesh = HELP_SCREEN_MESH;

                        HELP_SCREEN_MESHRENDERER = HELP_SCREEN.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
                        HELP_SCREEN_MESHRENDERER.material.shader = Shader.Find("Unlit/RMS_UnlitTexTranspOverlay");
                        HELP_SCREEN_MESHRENDERER.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        HELP_SCREEN_MESHRENDERER.material.mainTexture = HELP_SCREEN_TEX_PAGE1;
                        HELP_SCREEN_MESHRENDERER.material.color = Color.white;

                        // HELP_SCREEN_aktiv is 0 when help is shown at start and -1 when it is
                        // hidden.
                        if (TN_Menu.Show_Help_on_startup)
                        {
                            HELP_SCREEN_aktiv = 0;
                            HELP_SCREEN.SetActive(true);
                        }
                        else
                        {
                            HELP_SCREEN_aktiv = -1;
                            HELP_SCREEN.SetActive(false);
                        }

                        // Looks up the camera rig by name and only logs when it is missing.
                        MY_CAM = GameObject.Find("Camera Rig");
                        if (MY_CAM == null)
                        {
                            Debug.Log("Wo ist die Camera? ************************************************************* ERROR ****************************");
                        }

                        // Only the first track, ALL_MUSIC[0], is loaded. PLAY_MUSIC_OK stays false
                        // unless its header passes every check below.
                        if (TN_Menu.PLAY_MUSIC)
                        {
                            TN_Menu.PLAY_MUSIC_OK = false;
                            // boo0 is reused as a switch for the Debug.Log traces below; left
                            // false, they are skipped.
                            boo0 = false;
                            if (MUSIC_AVAIL[0] == 1)
                            {
                                using (BinaryReader fmf1 = new BinaryReader(File.Open(ALL_MUSIC[0], FileMode.Open, FileAccess.Read)))
                                {
                                    if (boo0) Debug.Log("ok. file " + ALL_MUSIC[0] + " existiert. LEN = " + fmf1.BaseStream.Length);
                                    // The checks below read bytes up to 43 before any length test,
                                    // so the file must hold at least 44 bytes.
                                    byte[] gp_wav = new byte[fmf1.BaseStream.Length];
                                    fmf1.Read(gp_wav, 0, (int)fmf1.BaseStream.Length);
                                    bool gp_ok = true;
                                    // Checks the fixed four-byte tag at offsets 0 to 3 of the
                                    // standard 44-byte WAV header. More tags follow at 8 to 15 and
                                    // 36 to 39.
                                    if (gp_wav[0] != 82) gp_ok = false;
                                    if (gp_wav[1] != 73) gp_ok = false;
                                    if (gp_wav[2] != 70) gp_ok = false;
                                    if (gp_wav[3] != 70) gp_ok = false;
                                    // The size at offset 4, little-endian, must equal the file
                                    // length minus 8.
                                    int gp_chunksize = gp_wav[7] * (16777216) + gp_wav[6] * (65536) + gp_wav[5] * (256) + gp_wav[4] * (1);
                                    if ((gp_chunksize + 8) != fmf1.BaseStream.Length) gp_ok = false;
                                    if (boo0) Debug.Log("Laenge 1: " + gp_chunksize);
                                    if (boo0) Debug.Log("wav is valid: " + gp_ok);
                                    if (gp_wav[8] != 87) gp_ok = false;
                                    if (gp_wav[9] != 65) gp_ok = false;
                                    if (gp_wav[10] != 86) gp_ok = false;
                                    if (gp_wav[11] != 69) gp_ok = false;
                                    if (gp_wav[12] != 102) gp_ok = false;
                                    if (gp_wav[13] != 109) gp_ok = false;
                                    if (gp_wav[14] != 116) gp_ok = false;
                                    if (gp_wav[15] != 32) gp_ok = false;
                                    // The format block must be 16 bytes long, which pins the
                                    // header to the fixed 44-byte layout.
                                    int gp_subchunksize = gp_wav[19] * (16777216) + gp_wav[18] * (65536) + gp_wav[17] * (256) + gp_wav[16] * (1);
                                    if (gp_subchunksize != 16) gp_ok = false;
                                    if (boo0) Debug.Log("Subchunksize: " + gp_subchunksize);
                                    if (boo0) Debug.Log("wav is valid: " + gp_ok);
                                    // Format 1 (PCM) with 1 or 2 channels is required.
                                    int gp_audio = gp_wav[21] * 256 + gp_wav[20];
                                    int gp_channels = gp_wav[23] * 256 + gp_wav[22];
                                    if (gp_audio != 1) gp_ok = false;
                                    if ((gp_channels != 1) && (gp_channels != 2)) gp_ok = false;
                                    // The sample rate is at 24 to 27 and bits per sample at 34 and
                                    // 35; only 8 and 16 bits pass.
                                    int gp_rate = gp_wav[27] * 16777216 + gp_wav[26] * 65536 + gp_wav[25] * 256 + gp_wav[24] * 1;
                                    int gp_bitspersample = gp_wav[35] * 256 + gp_wav[34];
                                    switch (gp_bitspersample)
                                    {
                                        case 8: { break; }
                                        case 16: { break; }
                                        default:
                                            {
                                                gp_ok = false;
                                                break;
                                            }
                                    }
                                    if (boo0) Debug.Log("Channels: " + gp_channels + "   Rate: " + gp_rate + "    Bitspersample: " + gp_bitspersample);
                                    if (boo0) Debug.Log("wav is valid: " + gp_ok);
                                    if (gp_wav[36] != 100) gp_ok = false;
                                    if (gp_wav[37] != 97) gp_ok = false;
                                    if (gp_wav[38] != 116) gp_ok = false;
                                    if (gp_wav[39] != 97) gp_ok = false;
                                    // The data size at 40 to 43 must fit in the file after the
                                    // 44-byte header. Extra trailing bytes are allowed.
                                    int gp_size = gp_wav[43] * 16777216 + gp_wav[42] * 65536 + gp_wav[41] * 256 + gp_wav[40] * 1;
                                    if ((gp_size + 44) > fmf1.BaseStream.Length) gp_ok = false;
                                    if (boo0) Debug.Log("Laenge 2: " + gp_size);
                                    if (boo0) Debug.Log("wav is valid: " + gp_ok);
                                    if (gp_ok)
                                    {
                                        TN_Menu.PLAY_MUSIC_OK = true;
                                        // gp_length counts samples across all channels: the data
                                        // byte count for 8-bit, half of it for 16-bit.
                                        int gp_length = gp_size;
                                        // divide by 2, if 16bit
                                        if (gp_bitspersample == 16) gp_length = gp_size / 2;
                                        tn_music_data = new float[gp_length];
                                        // Sample data starts right after the 44-byte header.
                                        int gp_pos = 44;
                                        if (gp_bitspersample == 8)
                                        {
                                            for (i = 0; i < gp_length; i++)
                                            {
                                                // 8-bit samples are unsigned: 127 maps to 0, 0 to
                                                // about -0.99 and 255 to 1.0.
                                                int sample_value = gp_wav[gp_pos];
                                                gp_pos++;
                                                sample_value = sample_value - 127;
                                                tn_music_data[i] = (float)sample_value / 128;
                                            }
                                        }
                                        if (gp_bitspersample == 16)
                                        {
                                            for (i = 0; i < gp_length; i++)
                                            {
                                                // 16-bit samples are little-endian and signed.
                                                // Example: bytes 0, 128 give 32768, which wraps to
                                                // -32768 and maps to -1.0.
                                                int sample_value = gp_wav[gp_pos + 1] * 256 + gp_wav[gp_pos];
                                                gp_pos += 2;
                                                if (sample_value > 32767) sample_value = -65536 + sample_value;
                                                tn_music_data[i] = (float)sample_value / 32768;
                                            }
                                        }

                                        tn_music = AudioClip.Create("TN_Music", gp_length, gp_channels, gp_rate, false);
                                        tn_music.SetData(tn_music_data, 0);
                                        // Playing time in seconds. Example: 16-bit stereo at 44100
                                        // Hz with 1764000 data bytes gives 882000 samples, and
                                        // 882000 / 2 / 44100 = 10 s.
                                        tn_music_length = ((float)gp_length) / (float)gp_channels / ((float)gp_rate);
                                        // The source is added to the object named Camera (ears)
                                        // and set fully 2D, so the music is not positioned in
                                        // space.
                                        tn_music_as = GameObject.Find("Camera (ears)").AddComponent<AudioSource>();
                                        tn_music_as.spatialize = false;
                                        tn_music_as.spatialBlend = 0f;
                                        tn_music_as.volume = TN_Menu.PLAY_MUSIC_VOL;
                                        tn_music_as.rolloffMode = AudioRolloffMode.Linear;
                                        tn_music_as.clip = tn_music;
                                        tn_music_as.Play();
                                        // tn_music_next_time marks when the computed length of
                                        // this clip has passed.
                                        tn_music_next_time = Time.time + tn_music_length;
                                    }
                                    else
                                    {
                                        // A failed check appends one line to the startup log.
                                        // AppendAllLines creates the file if it does not exist.
                                        System.IO.File.AppendAllLines("UNIVTNStartupLog.txt", new[] { "ERROR reading wav-file: " + ALL_MUSIC[0] });
                                    }
                                }
                            }
                        }
                        // The HUD map starts hidden.
                        HUDMAP_visible = false;
                    }
                }
            }
        }

        // VR mode follows XRDevice.isPresent alone; user presence only changes the log message.
        if (XRDevice.isPresent)
        {
            if (XRDevice.userPresence == UserPresenceState.Present)
            {
                Debug.Log("VR HMD da und ein Benutzer hat es auf!");
            }
            else
            {
                Debug.Log("VR HMD da, aber es liegt nur auf dem Boden rum.");
            }
            TN_Menu.VR_Mode = true;
        }
        else
        {
            TN_Menu.VR_Mode = false;
        }

        // Outside VR, the view starts at eye height 1.5; in VR the position is left alone.
        if (TN_Menu.VR_Mode)
        {
            transform.rotation = Quaternion.Euler(0, 90, 0);
        }
        else
        {
            transform.position = new Vector3(0.0f, 1.5f, 0.0f);
        }

        // Map and head rotation start at 90 degrees and the tilt at 0. The rotation set from them
        // replaces the one set in the VR branch above.
        current_map_rotation = 90;
        current_head_rotation = 90;
        current_head_neigung = 0f;

        transform.rotation = Quaternion.Euler(current_head_neigung, current_head_rotation, 0);

        // The input cooldown and the controller positions start at zero.
        key_cooldown = 0;
        contr_pos = new Vector3(0, 0, 0);

        // for current frame and last frame functions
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

        // x, y, z direction
        contl_pos = new Vector3(0, 0, 0);

        // for current frame and last frame functions
        contl_gripped = false;
        contl_menuPressed = false;
        contl_padPressed = false;
        contl_triggerPressed = false;
        contl_gripped_once = false;
        contl_menuPressed_once = false;
        contl_padPressed_once = false;
        contl_triggerPressed_once = false;
        contl_gripped_last = false;
        contl_menuPressed_last = false;
        contl_padPressed_last = false;
        contl_triggerPressed_last = false;

        // needed for calculation of fps
        fps_count = 0;
        fps_add = 0;

        fps_last = 0.0f;

        // xbox
        xbox_TriggerPressed_last = false;
        xbox_TriggerPressed_once = false;

        // Vive
        touchpad_r_is_left_last = false;
        touchpad_r_is_right_last = false;

        // Entries 0 to 7 of option list 9 are replaced by --n.a.-- for each video mode that
        // TN_Menu reports as unavailable.
        if (TN_Menu.videomode_640x480 == false) GAME_VALUES_SET_SET[9][0] = "--n.a.--";
        if (TN_Menu.videomode_1024x768 == false) GAME_VALUES_SET_SET[9][1] = "--n.a.--";
        if (TN_Menu.videomode_1280x960 == false) GAME_VALUES_SET_SET[9][2] = "--n.a.--";
        if (TN_Menu.videomode_1280x800 == false) GAME_VALUES_SET_SET[9][3] = "--n.a.--";
        if (TN_Menu.videomode_1440x900 == false) GAME_VALUES_SET_SET[9][4] = "--n.a.--";
        if (TN_Menu.videomode_1680x1050 == false) GAME_VALUES_SET_SET[9][5] = "--n.a.--";
        if (TN_Menu.videomode_1600x900 == false) GAME_VALUES_SET_SET[9][6] = "--n.a.--";
        if (TN_Menu.videomode_1920x1080 == false) GAME_VALUES_SET_SET[9][7] = "--n.a.--";
    }
}
