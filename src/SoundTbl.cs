/// <summary>
/// Names of the sound table and its columns, read by AudioManager.InitAudios.
/// </summary>
class SoundTbl
{
    public const string soundTblName = "sound";

    public const string sound_id = "id";

    public const string sound_name = "sound";
}
