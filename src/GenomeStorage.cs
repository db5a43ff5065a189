/*
 * Stores genomes in PlayerPrefs as float arrays under the keys "c_0", "c_1", and so on, with
 * "ccount" holding how many there are. saveSingle appends at index ccount and then increments it,
 * so the saved genomes keep their call order. loadGenome rebuilds one Genome per key in that
 * order. saveChanges replaces the stored set with the given pool, but only when a count already
 * exists.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class GenomeStorage : MonoBehaviour {
    public Hashtable genomeData= new Hashtable();
    private Rect _Save;
    private Rect _SaveActive;
    private Rect _Load;
    private Rect _SaveMSG;
    private Rect _LoadMSG;
    private string _FileLocation;
    private string _FileName= "Champions.plist";
    
    public static Array loadGenome()
    {
        Array l = new Array();
        float [] f = null;
        Genome g = null;
        if (PlayerPrefs.HasKey("ccount"))
        {
            for (int i= 0 ; i < PlayerPrefs.GetInt("ccount") ; i ++)
            {
                f = PlayerPrefsX.GetFloatArray("c_" + i);
                g = new Genome();
                g.FromArray(f);
                l.Add(g);
            }
        }
        return l;
    } // loadGenome
    
    public static void saveSingle(dynamic genome)
    {
        // A first save starts the count at 0, so the first genome lands in "c_0".
        if (!PlayerPrefs.HasKey("ccount"))
            PlayerPrefs.SetInt("ccount", 0);
        int i= PlayerPrefs.GetInt("ccount");
        PlayerPrefsX.SetFloatArray("c_"+i, genome.ToArray(genome));
        PlayerPrefs.SetInt("ccount", i + 1);
    }
    
    public static void saveGenome(dynamic pool)
    {
        foreach (Genome g_ in pool)
        {
            saveSingle(g_);
        }
    } // saveGenome
    
    public static void saveChanges(dynamic pool)
    {
        if (PlayerPrefs.HasKey("ccount"))
        {
            for (int i= 0 ; i < PlayerPrefs.GetInt("ccount") ; i ++)
            {
                PlayerPrefs.DeleteKey("c_" + i);
            }
            // The count is reset before saveGenome, so the pool is rewritten from index 0 upward.
            PlayerPrefs.SetInt("ccount", 0);
            saveGenome(pool);
        }
    } // saveChanges
    
    public virtual void Main()
    {
    }
}
