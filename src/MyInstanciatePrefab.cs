using UnityEngine;

public class MyInstanciatePrefab : MonoBehaviour {

    [SerializeField]
    GameObject prefab;

    [SerializeField]
    Transform parent;

    [SerializeField]
    bool destroyOnDisable;

    [SerializeField]
    bool isFillEntireScreen;

    GameObject instanciatedGo;

    void OnEnable()
    {
        // Instantiates at most once while a copy is referenced.
        if (instanciatedGo)
            return;
        instanciatedGo = Instantiate(prefab);
        instanciatedGo.transform.SetParent(parent ?? this.transform);

        instanciatedGo.transform.Reset();
        if (isFillEntireScreen)
        {
            MyUtils.RectTransformUtils.RectTransFillEntireScreen(instanciatedGo);
        }
    }

    private void OnDisable()
    {
        if (destroyOnDisable && instanciatedGo)
            Destroy(instanciatedGo);

        // Cleared only with the copy destroyed, so the next enable instantiates again; a kept copy
        // stays the one.
        if (destroyOnDisable)
            instanciatedGo = null;
    }


}
