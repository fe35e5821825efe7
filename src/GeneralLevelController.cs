/*
 * Wave generator that picks one enemy type per wave by weighted random choice. It spawns
 * guaranteedSpawn + currentWave × waveMultiplier of that type, staggered by startDelay + i ×
 * delayMultiplier seconds. For example, guaranteedSpawn 3, waveMultiplier 2 and wave 2 give 7
 * enemies, which start at 0.5, 1.5 and so on up to 6.5 s with startDelay 0.5 and delayMultiplier
 * 1.
 */
using UnityEngine;

public class GeneralLevelController : GameController
{
    [System.Serializable]
    public class TypeInfo
    {
        public float probability;
        public int guaranteedSpawn;
        public int waveMultiplier;
        public float startDelay;
        public float delayMultiplier;
    }
	public TypeInfo runnerSpawn;
	public TypeInfo flyerSpawn;
	public TypeInfo swarmSpawn;
	public TypeInfo giantSpawn;

    protected override void generateWaveContents()
    {
		float val = runnerSpawn.probability + flyerSpawn.probability
			+ swarmSpawn.probability + giantSpawn.probability;
		float result = UnityEngine.Random.Range(0f, val);
		TypeInfo which = null;
		// Subtracting each weight in turn finds the bucket the roll falls in. For example, with
		// weights 1, 1, 1, 1 and a roll of 2.5, the remainders are 1.5, 0.5 and -0.5, so swarm is
		// chosen. A roll equal to the total, or all-zero weights, falls through to giant.
		result -= runnerSpawn.probability;
        if (result < 0)
        {
            which = runnerSpawn;
        }
        else
        {
			result -= flyerSpawn.probability;
			if (result < 0)
			{
                which = flyerSpawn;
			}
			else
			{
				result -= swarmSpawn.probability;
				if (result < 0)
				{
					which = swarmSpawn;
				}
				else
				{
                    which = giantSpawn;
				}
			}
        }

        // A count of zero or less spawns nothing, and Update then ends the wave on a following
        // frame.
        for (int i = 0; i < (which.guaranteedSpawn + (currentWave * which.waveMultiplier)); i++)
        {
            if (which == runnerSpawn)
                spawnRunner(which.startDelay + (i * which.delayMultiplier));
            else if (which == flyerSpawn)
                spawnFlyer(which.startDelay + (i * which.delayMultiplier));
            else if (which == giantSpawn)
                spawnGiant(which.startDelay + (i * which.delayMultiplier));
            else if (which == swarmSpawn)
                spawnSwarm(which.startDelay + (i * which.delayMultiplier));
        }
    }
}
