/*
 * Reads every .json file from the Configs folder under BepInEx's config path into a
 * ServerSync-shared dictionary of path to text. containerJson is rebuilt from that dictionary each
 * time the synced value changes. The handler is attached before the local files are assigned, so
 * the local assignment fills the list and any value later synced over it replaces the list.
 */
using LitJson;
using ServerSync;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using BepInEx;

namespace GarneNor 
{
  public class JsonLoader 
  {

    /// <summary>
    /// Keys are file paths and values the raw JSON text of each file; the value is registered with
    /// Launch.configSync under the given identifier.
    /// </summary>
    public CustomSyncedValue<Dictionary<string, string>> jsonData = new (Launch.configSync, "container jsons",null);
    public List<ContainerData> containerJson = new();

    public void loadJson()
        {
          LoadContainerFiles();
            
        }
        private string[] jsonFilePath(string folderName, string extension)
        {
            string basePath = BepInEx.Paths.ConfigPath;
            // With folderName Configs this gives the GarneNor/Configs/ folder inside BepInEx's
            // config path.
            string path = Path.Combine(basePath, "GarneNor/" ,folderName + "/");
            // Directory.GetFiles throws DirectoryNotFoundException when the GarneNor/Configs
            // folder under the config path does not exist.
            string[] jsonFiles = Directory.GetFiles(path, extension);
            
            Debug.Log( folderName + " Json Files Found: " + jsonFiles.Length);
            return jsonFiles;
        }
        private void LoadContainerFiles()
        {
            jsonData.ValueChanged += LoadContainers;
            jsonData.AssignLocalValue(jsonFilePath("Configs", "*.json").ToDictionary((f) => f, File.ReadAllText));

        }
    
        private void LoadContainers()
        {
            // Clearing first makes a new synced value replace the entries instead of adding to
            // them.
            containerJson.Clear();
            int count = 0;
            foreach (var file in jsonData.Value)
            {   
                ContainerData deserialize = null;
                // Malformed JSON throws; such a file takes the failed branch like one that maps to nothing.
                try { deserialize = JsonMapper.ToObject<ContainerData>(file.Value); }
                catch (JsonException) { }
                if ( deserialize != null)
                {
                    containerJson.Add(deserialize);
                    count++;
                }
                else
                {
                    Debug.LogError("Loading FAILED file: " + file.Key);
                }
            }
            Debug.Log("Container JsonFiles Loaded: " + count);
        }
        
     
  }
}
