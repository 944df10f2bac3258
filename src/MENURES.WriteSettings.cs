/*
 * Saves the game and RSB settings to a binary file: an eight-character ASCII header, then sixteen
 * key/value byte pairs from each settings array.
 */
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class MENURES : MonoBehaviour {
    void WriteSettings() {
        // FileMode.Create replaces any existing settings file on every save.
        using (BinaryWriter writer = new BinaryWriter(File.Open("UNIVTNSettings.uts", FileMode.Create))) {
            writer.Write('U');
            writer.Write('N');
            writer.Write('I');
            writer.Write('V');
            writer.Write('T');
            writer.Write('N');
            writer.Write('S');
            writer.Write('E');
            for (int i = 0; i < 16; i++) {
                writer.Write((byte)i);
                // The byte cast keeps only the low eight bits, so a value of 300 is stored as 44.
                writer.Write((byte)GAME_SETTINGS_VALUE[i]);
            }
            for (int i = 0; i < 16; i++) {
                // The keys of the RSB pairs start at 32, so they run from 32 to 47 and never
                // overlap the game keys 0 to 15.
                writer.Write((byte)(32 + i));
                writer.Write((byte)RSB_SETTINGS_VALUE[i]);
            }
        }
    }
}
