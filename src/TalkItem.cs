/*
 * Holds one line of dialogue: an id, a dialogue type, the speaker and the text. All of them are
 * fixed at construction except the speaker, which stays writable.
 */
using UnityEngine;


/// <summary>
/// 每个TalkItem代表了一个特定角色说的特定一段话
/// </summary>
public class TalkItem
{
    private DialogType type;
    private string talker;
    private string content;
    private int id;

    public TalkItem(int id, DialogType type , string talker , string content)
    {
        this.id = id;
        this.type = type;
        this.talker = talker;
        this.content = content;
    }

    public int ID { get { return id; } }
    public DialogType DType { get { return type; } }
    public string Talker { get { return talker; } set { talker = value; } }
    public string Content { get { return content; } }
    
}
