/*
 * Explosion list whose id lookup scans linearly and returns the first match or null.
 */
using System.Collections.Generic;

public class ExplosionList : List<Explosion>
{
    public Explosion FindById(int id)
    {
        foreach (var explosion in this)
        {
            if (explosion.ExplosionId == id)
                return explosion;
        }
        return null;
    }
}
