// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSpriteDefinition): the sprite keeps the name of
// the sprite it shows, its colour, flips and sorting order; nothing is drawn. A prefab sets the first sprite shown
// through the serialized field spriteName.
using UnityEngine;

/// <summary>One sprite of a collection; here only its name.</summary>
public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] string spriteName = "";
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] int _sortingOrder;
    tk2dSpriteDefinition current;

    public Color color { get { return _color; } set { _color = value; } }
    public bool FlipX { get { return _scale.x < 0; } set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); } }
    public bool FlipY { get { return _scale.y < 0; } set { _scale.y = value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y); } }
    /// <summary>Stands for the renderer's sorting order.</summary>
    public int SortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            if (current == null || current.name != spriteName) current = new tk2dSpriteDefinition { name = spriteName };
            return current;
        }
    }

    public void SetSprite(string name) { spriteName = name; }
}

public class tk2dSprite : tk2dBaseSprite { }
