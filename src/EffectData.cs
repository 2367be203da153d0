/*
 * One effect, linked to its collection by collection_id.
 */
using Newtonsoft.Json;

public class EffectData : DataBase
{
    public int collection_id;
    public string name_en;
    public string name_ru;
    public string parent;

    public bool isDownloaded;
}
