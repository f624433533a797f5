using UnityEngine;

// An NPC on the map: its table row (fixedData), its saved state (loadData) and the task sign over its head.
public class NPCBase : RoleBase
{
    public string nameKey;
    public NPCLoadData loadData;

    public NPCCData fixedData { get; set; }
    public Transform taskSign { get; private set; }
    public bool IsStopMove { get; set; }

    public void AddTaskSign(TaskSignType type)
    {
        loadData.taskSignType = type;
        taskSign = MapManager.Instance.GetTaskSign(type);
        if (taskSign != null)
        {
            taskSign.parent = transform;
            taskSign.position = GetHeadPos();
        }
    }

    public void RemoveTaskSign()
    {
        loadData.taskSignType = TaskSignType.nullSign;
        if (taskSign != null)
        {
            Destroy(taskSign.gameObject);
            taskSign = null;
        }
    }

    public void SetTaskSign(TaskSignType type)
    {
        RemoveTaskSign();
        AddTaskSign(type);
    }

    // A follower placed behind the role it follows, facing the same way (after a teleport).
    public void ApproachRole(RoleBase role)
    {
        int x, y;
        role.GetBackPoint(out x, out y);
        SetRolePoint(x, y);
        SetDirection(role.roleDir);
    }
}
