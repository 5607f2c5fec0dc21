/// <summary>
/// Explosion flash of a detonated barrel.
/// </summary>
public class ExplosionParticle : PooledParticle
{
}
