/*
 * Keeps a fixed set of PlayerPrefs entries and three stored name lists encrypted on disk between
 * runs, and in plain form while the game runs. On quit, each listed value is turned into bytes by
 * its type, passed through PlayerDataFile.EncryptData, stored back as a Base64 string, and the
 * "safe_mode" flag is set to 1. On the next Awake, when that flag is set, the same steps run in
 * reverse and the flag is cleared. One instance survives scene loads, so the values are decrypted
 * once at start and encrypted once at quit.
 */
using UnityEngine;
using System;
using System.Text;

public class PlayerPrefsManager : MonoBehaviour {
    
    enum types {TypeString, TypeInt, TypeFloat};
    
    /// <summary>
    /// Each row pairs a PlayerPrefs key with its type code as text, parsed as an index into the
    /// types enum: "0" string, "1" int, "2" float.
    /// </summary>
    private string[,] playerPrefsKeys = new string[,] { 
          {"currentQuality","1"}
          ,{"currentResolutionWidth", "1"}
          ,{"currentResolutionHeight", "1"}
          ,{"grana", "1"}
          ,{"volumefx", "2"}
          ,{"volumemusic", "2"}
          ,{"oponentes", "1"}
          ,{"dificuldade", "1"}
          ,{"camera", "1"}
          ,{"MelhoresTempos", "0"}
          ,{"Carenagem", "0"}
          ,{"Chassi", "0"}
          ,{"Motor", "0"}
          ,{"Roda", "0"}
          ,{"Equipamentos", "0"}
          ,{"UnlockAdvancedLevel", "1"}
          ,{"UnlockProLevel", "1"}
		  ,{"playerName", "0"}
		  ,{"playerEmail", "0"}
		  ,{"nivelNoviceCompletado", "1"}
		  ,{"nivelAdvancedCompletado", "1"}
		  ,{"nivelProCompletado", "1"}
      	  ,{"nivelExtraTracksCompletado", "1"}
      	  ,{"selectedLanguage", "1"}
      
      };
      
    /// <summary>
    /// These three keys each hold a list whose entries name further string keys to encrypt or
    /// decrypt along with the list itself.
    /// </summary>
    private string listKeyTracks = "pistaNomes_downloaded";
    private string listUserTracks = "pistaNomes";
    private string listKeyPositions = "Colocacoes";
    
    // Use this for initialization
    void Awake () {
        // A scene loaded again brings a second manager. The first one already decrypted the
        // values and encrypts them on quit, so the newcomer goes.
        if (FindObjectsOfType(typeof(PlayerPrefsManager)).Length > 1) {
            Destroy(this);
            return;
        }
        // Keeping this object across scenes lets the instance that decrypted at start be the one
        // whose OnApplicationQuit encrypts at the end.
        DontDestroyOnLoad(this.transform.gameObject);
      
        // A missing flag reads as 0, as on a first run, so nothing is decrypted.
        int safeMode = PlayerPrefs.GetInt("safe_mode", 0);
        
        PlayerDataFile handle = new PlayerDataFile();
        
        //decrypt data on Awake, when the last quit stored it encrypted
        if(safeMode > 0) {
            // Length counts every cell of the two-column table, so halving it gives the row count:
            // 24 rows give 48 cells and 24 passes.
            int fullLenght = playerPrefsKeys.Length / 2;
          
            for(int i = 0; i < fullLenght; i++) {
                
                int type = int.Parse(playerPrefsKeys[i,1]);
                string key = playerPrefsKeys[i,0];
                if(!PlayerPrefs.HasKey(key))
                    continue;
                // After an encrypting quit, every listed key holds a Base64 string whatever its
                // type code, so it is read with GetString.
                string base64 = PlayerPrefs.GetString(key);
                
                byte[] encBytes = Convert.FromBase64String(base64);
                
                if(encBytes == null)
                    continue;
                
                // Writing the decoded value with its typed setter puts the key back to its
                // original type, so the rest of the game can read it with GetInt or GetFloat.
                if(type == (int)types.TypeInt) {
                    byte[] decBytes = handle.DecryptData(encBytes);
                    int value = BitConverter.ToInt32(decBytes, 0);
                    PlayerPrefs.SetInt(key, value);
                } else if(type == (int)types.TypeString) {
                    byte[] decBytes = handle.DecryptData(encBytes);
                    string value = Encoding.UTF8.GetString(decBytes);
                    PlayerPrefs.SetString(key, value);
                } else if(type == (int)types.TypeFloat) {
                    byte[] decBytes = handle.DecryptData(encBytes);
                    float value = BitConverter.ToSingle(decBytes, 0);
                    PlayerPrefs.SetFloat(key, value);
                } else {
                    Debug.Log("Error");
                }
            }
            
            //decrypt Lists
            ArrayEncryptDecrypt(this.listKeyPositions, handle, false);
            ArrayEncryptDecrypt(this.listKeyTracks, handle, false);
            ArrayEncryptDecrypt(this.listUserTracks, handle, false);
        }
        
        // Clearing the flag and saving at once means that if the run ends without
        // OnApplicationQuit, the next start reads the values as plain instead of Base64-decoding
        // them.
        PlayerPrefs.SetInt("safe_mode", 0);
        PlayerPrefs.Save();
    }
    
    void OnApplicationQuit() {
        // In the editor nothing is encrypted and the flag stays 0, so the values stay readable
        // there.
        if(Application.isEditor) {
            return;
        }
        
        PlayerDataFile handle = new PlayerDataFile();
        
        // encrypt data every time on onApplicationQuit
        int fullLenght = playerPrefsKeys.Length / 2;
        for(int i = 0; i < fullLenght; i++) {
          
            int type = int.Parse(playerPrefsKeys[i,1]);
            string key = playerPrefsKeys[i,0];
            // With a type code outside the three known ones, bytes stays null and the key is left
            // as it is.
            byte[] bytes = null;
            
            if(!PlayerPrefs.HasKey(key)) {
                continue;
            }
            
            if(type == (int)types.TypeInt) {
                int value = PlayerPrefs.GetInt(key);
                bytes = BitConverter.GetBytes(value);
            }
            else if(type == (int)types.TypeString) {
                string value = PlayerPrefs.GetString(key);
                bytes = Encoding.UTF8.GetBytes(value);
            }
            else if(type == (int)types.TypeFloat) {
                float value = PlayerPrefs.GetFloat(key);
                bytes = BitConverter.GetBytes(value);
            }
            
            if(bytes != null) {
              
                bytes = handle.EncryptData(bytes);
                
                string base64 = Convert.ToBase64String(bytes);

                PlayerPrefs.SetString(key, base64);
            }
        }
        
        //encrypt Lists
        ArrayEncryptDecrypt(this.listKeyPositions, handle, true);
        ArrayEncryptDecrypt(this.listKeyTracks, handle, true);
        ArrayEncryptDecrypt(this.listUserTracks, handle, true);
        
        // The flag is set only after every value has been rewritten, then saved, so Awake decrypts
        // only data this loop produced.
        PlayerPrefs.SetInt("safe_mode", 1);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Handles string values only: UTF-8 bytes are encrypted and stored as Base64, which Decrypt
    /// undoes in reverse order.
    /// </summary>
    private void Encrypt(string key, PlayerDataFile handle) {
        if(PlayerPrefs.HasKey(key)) {
            string value   = PlayerPrefs.GetString(key);
            byte[] bytes   = Encoding.UTF8.GetBytes(value);
            bytes          = handle.EncryptData(bytes);
            string base64  = Convert.ToBase64String(bytes);
            PlayerPrefs.SetString(key, base64);
        }
    }
    
    private void Decrypt(string key, PlayerDataFile handle) {
        if(PlayerPrefs.HasKey(key)) {
            string base64  = PlayerPrefs.GetString(key);
            byte[] bytes   = Convert.FromBase64String(base64);
            bytes          = handle.DecryptData(bytes);
            string value   = Encoding.UTF8.GetString(bytes);
            PlayerPrefs.SetString(key, value);
        }
    }
    
    /// <summary>
    /// The list key itself must be plain while its entries are read, hence decrypting it before the
    /// loop and encrypting it only after.
    /// </summary>
    private void ArrayEncryptDecrypt(string key, PlayerDataFile handle, bool encrypt) {
        
        if(!PlayerPrefs.HasKey(key))
            return;
            
        if(!encrypt) // encrypt or decrypt it first of all before load it
            Decrypt(key, handle);
        
        string[] keys = null;
        string tail = null;
        int location = 0; // 1 == head, 2 == tail
        // Downloaded tracks are stored under "trackInfo_" plus the track id. User tracks are stored
        // under the name plus "_trackInfo". Position entries are keys themselves.
        if(key == this.listKeyTracks) {
            keys = PlayerPrefsX.GetStringArray(key, '|', string.Empty, 0);
            tail = "trackInfo_";
            location = 1;
        } else if(key == this.listUserTracks) {
            keys = PlayerPrefsX.GetStringArray(key, string.Empty, 0);
            tail = "_trackInfo";
            location = 2;
        } else {
            keys = PlayerPrefsX.GetStringArray(key);
        }
        
        for(int i = 0; i < keys.Length; i++) {
            
            string k = null;
            
            if(tail != null) {
                if(location == 1) { // like trackInfo_
                    // For example, an entry "42" in the downloaded list yields the key
                    // "trackInfo_42".
                    k = tail+keys[i];
                } else { // like _trackInfo
                    // For example, a user track named "Hill" yields the key "Hill_trackInfo".
                    k = keys[i]+tail;
                }
            } else {
                k = keys[i];
            }
        
            if(encrypt) {
                Encrypt(k, handle);
            } else {
                Decrypt(k, handle);
            }
        }
        
        if(encrypt) // encrypt it last of all after save items
            Encrypt(key, handle);
    }
}
