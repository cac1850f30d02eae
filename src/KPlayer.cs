/// <summary>
/// Holds one player's id, name, Photon actor number and ready, won and lost flags.
/// </summary>
public class KPlayer
{
    public string Id { get; set; }
    public string Name { get; set; }
    public int ActorNumber { get; set; }
    public bool Won { get; set; }
    public bool Lost { get; set; }
    public bool Ready { get; set; }
}
