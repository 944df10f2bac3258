using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class MENURES : MonoBehaviour {
    void WriteSettings() {
        // FileMode.Create replaces any existing settings file, so every save rewrites the whole
        // file.
        using (BinaryWriter writer = new BinaryWriter(File.Open("UNIVTNSettings.uts", FileMode.Create))) {
            // With the default UTF-8 encoding, each ASCII char takes one byte, giving an
            // eight-byte header.
            writer.Write('U');
            writer.Write('N');
            writer.Write('I');
            writer.Write('V');
            writer.Write('T');
            writer.Write('N');
            writer.Write('S');
            writer.Write('E');
            for (int i = 0; i < MAX_OBJ_PER_TILESET; i++) {
                writer.Write((byte)i);
                // The byte cast keeps only the low eight bits, so 300 is stored as 44.
                writer.Write((byte)GAME_SETTINGS_VALUE[i]);
            }
            for (int i = 0; i < MAX_OBJ_PER_TILESET; i++) {
                // Audio indices are offset by MAX_SOUNDS and wrap above 255.
                writer.Write((byte)(MAX_SOUNDS + i));
                writer.Write((byte)RSB_SETTINGS_VALUE[i]);
            }
        }
    }
}
