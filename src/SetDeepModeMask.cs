/*
 * Fits a sprite mask to the rows of the active area across the full view width.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using Yurowm.GameCore;

public class SetDeepModeMask : MonoBehaviour
{
    [SerializeField] private SpriteMask smask;
    public float scaleMarginY = .2f;

    [Button]
    public void SetMask()
    {
        var floor = SessionInfo.current.activeArea.up + 1;
        var ceiling = SessionInfo.current.activeArea.down;
        // Rows run from down to up inclusive, hence the +1; for example, up 4 and down -4 give 9.2
        // rows of slot_offset height centered at 0.5 rows.
        var targetScreenHeight = (scaleMarginY + floor - ceiling) * Project.main.slot_offset;

        var posy = (ceiling + ((floor - ceiling) * .5f)) * Project.main.slot_offset;
        var pos00 = Vector3.zero;
        var pos11 = Vector3.zero;

        GameCamera.GetCorner(out pos00, out pos11);

        var currentScreenHeight = pos00.y - pos11.y;

        var finalRateScreenHeight = GameCamera.camera.orthographicSize * 2 * (targetScreenHeight / currentScreenHeight);

        var finalWidth = GameCamera.camera.orthographicSize * 2 * Screen.width / Screen.height;

        smask.transform.position = new Vector3(0, posy);
        // World position is set first, then local x and z are set to zero while the derived local
        // y is kept.
        smask.transform.localPosition = new Vector3(0, smask.transform.localPosition.y, 0);

        smask.transform.localScale = new Vector3(finalWidth, finalRateScreenHeight, 1);
    }
}
