/*
 * Shows a role's reflection as an upside-down clone of its animation object under this transform.
 * Init must run first, because every other method reads role.
 */
using UnityEngine;

/// <summary>
/// 角色在水面上的倒影: 角色动画的一个上下翻转的拷贝
/// </summary>
public class RoleReflection : MonoBehaviour
{
    RoleBase role;
    GameObject mirror;

    public void Init(RoleBase role)
    {
        this.role = role;
        Rebuild();
        SetPos();
    }

    public void SetPos()
    {
        transform.position = role.transform.position;
    }

    public void SetDirection(RoleDir dir)
    {
        Rebuild();
    }

    public void ChangePlayState(PlayState state)
    {
        Rebuild();
    }

    /// <summary>
    /// SetDirection and ChangePlayState ignore their arguments and only call this, so the new clone
    /// copies whatever state the role's animation object has at that moment.
    /// </summary>
    void Rebuild()
    {
        if (mirror != null) Destroy(mirror);
        mirror = Instantiate(role.allAnimation.gameObject, transform);
        mirror.transform.localPosition = Vector3.zero;
        // A Y scale of -1 mirrors the clone about this object's origin, which SetPos puts at the
        // role's position.
        mirror.transform.localScale = new Vector3(1, -1, 1);
    }
}
