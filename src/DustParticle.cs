// Dust puff at a body impact.
public class DustParticle : PooledParticle
{
}
