// Replacement for EnhancedScroller (EnhancedUI.EnhancedScroller): a vertical list that asks its
// delegate for the number of rows, each row's size and a cell view for each row. The scroll
// position is an offset from the top; only rows inside the viewport stay active.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller {
    public delegate void CellViewSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);

    public interface IEnhancedScrollerDelegate {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour {
        public int cellIndex;
        public int dataIndex;
    }

    public class EnhancedScroller : MonoBehaviour {
        public enum TweenType { immediate, easeOutCubic }
        public enum LoopJumpDirectionEnum { Closest, Up, Down }

        public Transform container;
        /// <summary>
        /// A fixed height here, where EnhancedScroller measures it from its ScrollRect; ShowVisible
        /// and the ScrollPosition clamp both use it.
        /// </summary>
        public float viewportSize = 1920f;

        public IEnhancedScrollerDelegate Delegate { get; set; }
        public event CellViewSnappedDelegate scrollerSnapped;

        readonly List<EnhancedScrollerCellView> cells = new List<EnhancedScrollerCellView>();
        readonly List<float> offsets = new List<float>();
        float scrollPosition;

        public float ScrollPosition {
            get { return scrollPosition; }
            set {
                scrollPosition = Mathf.Clamp(value, 0f, Mathf.Max(0f, TotalSize() - viewportSize));
                ShowVisible();
            }
        }

        float TotalSize() { return offsets.Count == 0 ? 0f : offsets[offsets.Count - 1]; }

        // Makes a cell view for each row, from the top; scrollPositionFactor 0 is the top, 1 the bottom.
        public void ReloadData(float scrollPositionFactor = 0f) {
            ClearAll();
            int count = Delegate.GetNumberOfCells(this);
            float offset = 0f;
            offsets.Add(0f);
            for (int i = 0; i < count; i++) {
                EnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.transform.localPosition = new Vector3(0f, -offset, 0f);
                cells.Add(cell);
                offset += Delegate.GetCellViewSize(this, i);
                offsets.Add(offset);
            }
            ScrollPosition = scrollPositionFactor * Mathf.Max(0f, TotalSize() - viewportSize);
        }

        public void ClearAll() {
            foreach (EnhancedScrollerCellView cell in cells)
                if (cell) Destroy(cell.gameObject);
            cells.Clear();
            offsets.Clear();
            scrollPosition = 0f;
        }

        /// <summary>
        /// Each call instantiates a new copy, while EnhancedScroller reuses a recycled cell view
        /// with the prefab's identifier when one is free.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab) {
            return Instantiate(cellPrefab, container ? container : transform);
        }

        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0f, float cellOffset = 0f, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null,
            LoopJumpDirectionEnum loopJumpDirection = LoopJumpDirectionEnum.Closest) {
            if (cells.Count == 0) return;
            dataIndex = Mathf.Clamp(dataIndex, 0, cells.Count - 1);
            // useSpacing and loopJumpDirection are ignored here, as this scroller has no spacing
            // or looping.
            float target = offsets[dataIndex] + cellOffset * (offsets[dataIndex + 1] - offsets[dataIndex]) - scrollerOffset * viewportSize;
            if (tweenType == TweenType.immediate || tweenTime <= 0f) {
                ScrollPosition = target;
                Snapped(dataIndex, jumpComplete);
            } else {
                StartCoroutine(Tween(target, tweenTime, dataIndex, jumpComplete));
            }
        }

        IEnumerator Tween(float target, float time, int dataIndex, Action jumpComplete) {
            float start = scrollPosition;
            for (float t = 0f; t < time; t += Time.unscaledDeltaTime) {
                float k = 1f - Mathf.Pow(1f - t / time, 3f);
                ScrollPosition = start + (target - start) * k;
                yield return null;
            }
            ScrollPosition = target;
            Snapped(dataIndex, jumpComplete);
        }

        void Snapped(int dataIndex, Action jumpComplete) {
            // Fired after every jump here, while in EnhancedScroller this event comes from its
            // snapping.
            if (scrollerSnapped != null) scrollerSnapped(this, dataIndex, dataIndex, cells[dataIndex]);
            if (jumpComplete != null) jumpComplete();
        }

        void ShowVisible() {
            for (int i = 0; i < cells.Count; i++)
                if (cells[i]) cells[i].gameObject.SetActive(offsets[i + 1] > scrollPosition && offsets[i] < scrollPosition + viewportSize);
        }
    }
}
