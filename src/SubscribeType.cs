/// <summary>
/// Identifies pet equip, slot selection and pet or costume list update events.
/// </summary>
public enum SubscribeType
{
    EQUIP_WORLD_PET = 0,
    EQUIP_BATTLE_PET,
    SELECT_SLOT,
    UPDATE_PET_LIST,
    UPDATE_COSTUME_LIST
}
