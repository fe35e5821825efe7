/*
 * Replaces GameController's wave generation with a scripted six-wave tutorial: runners in waves 1
 * and 2, swarms in 3, giants in 4, flyers in 5, and all four kinds in wave 6, e.g. 17 runners, 48
 * swarms, 6 giants and 2 flyers.
 */
using UnityEngine;


public class TutorialController : GameController
{

    protected override void generateWaveContents() {
        if (currentWave <= 2 || currentWave == 6) {
        for (int i = 0; i < (currentWave * 2) + 5; i++) {
            spawnRunner(i * 0.2f);
        }
        }

        if (currentWave == 3 || currentWave == 6) {
            for (int i = 0; i < (currentWave * 8); i++) {
                spawnSwarm(i * 0.05f);
            }
        }

        if (currentWave == 4 || currentWave == 6) {
            for (int i = 0; i < (currentWave); i ++) {
                spawnGiant(i);
            }
        }

        if (currentWave == 5) {
            for (int i = 0; i < 6; i ++) {
                spawnFlyer(i * 0.3f);
            }
        }

        if (currentWave == 6) {
            for (int i = 0; i < currentWave-4; i ++) {
                spawnFlyer(i * 0.3f); 
            }
        }
    }
}
