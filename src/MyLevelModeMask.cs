/*
 * On each enable, shows the targets when levelMode equals LevelAssistant.curMode and hides them
 * otherwise; isNeagtive reverses this.
 */
using UnityEngine;

public class MyLevelModeMask : MonoBehaviour {
    [SerializeField] bool isNeagtive;
    [SerializeField] LevelAssistant.MyLevelMode levelMode;
    [SerializeField] GameObject[] targets;


    void OnEnable () {
        bool isActive =  levelMode == LevelAssistant.curMode;
        if (isNeagtive) {
            isActive = ! isActive;
        }

        for (int i = 0; i < targets.Length; ++i){
            targets [i].SetActive(isActive);
        }
    }
}
