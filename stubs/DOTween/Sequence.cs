// Stand-in for DOTween's DG.Tweening.Sequence (the library is not here): a timeline of tweens, intervals and
// callbacks. The sequence moves its nested tweens itself (they leave the frame loop's list), each from its place on
// the timeline, and calls each callback when its time is passed, in timeline order.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> _items = new List<Item>();
        float _lastAppendedPosition;
        float _applied = -1f;   // the timeline position applied last (-1: none yet)

        internal Sequence()
        {
            easeType = Ease.Linear;
            TweenManager.Add(this);
        }

        internal void Insert(float position, Tween tween)
        {
            TweenManager.Remove(tween);
            tween.isSequenced = true;
            AddItem(new Item { position = position, tween = tween });
            _lastAppendedPosition = position;
            float end = position + tween.FullDuration;
            if (end > duration) duration = end;
        }

        internal void InsertCallback(float position, TweenCallback callback)
        {
            AddItem(new Item { position = position, callback = callback });
        }

        internal void AppendInterval(float interval) { duration += interval; }

        // Items stay sorted by position; items at the same position keep the order they were added in.
        void AddItem(Item item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].position > item.position) i--;
            _items.Insert(i, item);
        }

        internal float LastAppendedPosition => _lastAppendedPosition;

        internal override void Startup() { }

        internal override void ApplyAt(float loopTime, bool loopRestarted)
        {
            if (loopRestarted)
            {
                _applied = -1f;
                foreach (var item in _items) item.tween?.Rewind();
            }
            float to = Eased(loopTime) * duration;
            if (duration <= 0f) to = 0f;
            float from = _applied;
            foreach (var item in _items)
            {
                if (item.callback != null)
                {
                    if (item.position > from && item.position <= to) Invoke(item.callback);
                    continue;
                }
                var tween = item.tween;
                if (to < item.position || tween.isComplete) continue;
                tween.MoveTo(to - item.position);
            }
            _applied = to;
        }

        internal override void Rewind()
        {
            base.Rewind();
            _applied = -1f;
            foreach (var item in _items) item.tween?.Rewind();
        }
    }
}
