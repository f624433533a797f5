// What an NPC is for.
public enum RoleFunType
{
    Task,
    Fight
}
