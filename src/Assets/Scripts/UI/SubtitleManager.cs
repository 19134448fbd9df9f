/*
 * Creates subtitles from a fixed-size ObjectPool. When the pool is full, AddSubtitle frees the
 * pooled object at the last index before creating a new one.
 */
using System;
using Dalrara.Collections;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class SubtitleManager : MonoBehaviourSingleton<SubtitleManager>
    {
        [SerializeField] private GameObject subtitlePrefab;
        [SerializeField] private int maxNumberSubtitles = 4;

        private ObjectPool<Subtitle> subtitles;

        public int MaxNumberSubtitles => maxNumberSubtitles;

        void Start()
        {
            // Pool size and capacity both equal maxNumberSubtitles, which is read once in Start.
            subtitles = new ObjectPool<Subtitle>(subtitlePrefab, maxNumberSubtitles, maxNumberSubtitles);
        }

        public Subtitle AddSubtitle(string text, float duration)
        {
            Subtitle subtitle;
            if (subtitles.CreateObject(out subtitle, transform))
            {
                subtitle.Initialize(text, duration);
            }
            else
            {
                // CreateObject failed, so the object at the last index is removed to make room and
                // the creation is retried.
                subtitles.RemoveObject(subtitles.GetObjectAtIndex(subtitles.Count() - 1));
                subtitles.CreateObject(out subtitle, transform);
                subtitle.Initialize(text, duration);
            }

            return subtitle;
        }

        public void RemoveSubtitle(Subtitle subtitle)
        {
            subtitles.RemoveObject(subtitle.gameObject);
        }
    }
}
