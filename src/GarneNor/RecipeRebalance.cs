using System.Collections.Generic;

namespace GarneNor
{
  /// <summary>
  /// The "recipe" of a JSON file. res holds the costs as the file writes them, "item:amount".
  /// </summary>
  public class RecipeRebalance
  {
    public string craftingStation;
    public string repairStation;
    public string minStationLevel;
    public bool enabled;
    public string[] res;
    public List<Resource> resources = new List<Resource>();

    /// <summary>
    /// Rebuilds resources from res, so calling it on every registration does not add them twice.
    /// </summary>
    public void convertResToList()
    {
      resources = new List<Resource>();
      foreach (string entry in res)
      {
        string[] parts = entry.Split(':');
        resources.Add(new Resource { item = parts[0], amount = int.Parse(parts[1]) });
      }
    }
  }
}
