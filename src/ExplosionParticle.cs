// Explosion flash of a detonated barrel.
public class ExplosionParticle : PooledParticle
{
}
