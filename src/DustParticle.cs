/// <summary>
/// Dust puff at a body impact.
/// </summary>
public class DustParticle : PooledParticle
{
}
