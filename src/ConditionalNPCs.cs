/// <summary>
/// The NPCs whose version depends on story state, as handled by ConditionalNPC.UpdateCondition.
/// </summary>
public enum ConditionalNPCs
{
    Garcia,
    Barber,
    Captain,
    CaptainSpeech,
    Fisherman,
    Vendor,
    Aurelie,
    May,
    Jeanne
}
