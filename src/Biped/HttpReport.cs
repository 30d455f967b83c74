/*
 * Posts tagged text reports to a URL as form data, with limits on concurrent requests and on the
 * backlog. Report starts a coroutine at once while fewer than maxProcing requests are in flight,
 * queues up to maxQueue more, and drops anything beyond that. Update cancels in-flight requests
 * older than timeOutSec, then starts queued reports as slots free. Each coroutine removes its own
 * entry from procList by uniqueID when its request ends. The stat fields only count outcomes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Biped
{
    public class HttpReport : MonoSingleton<HttpReport>
    {
        public string              defaultUrl = "";

        /// <summary>
        /// Increments per report; the value is the key each coroutine uses to find its entry in
        /// procList.
        /// </summary>
        public int                 nextClientID = 1;
        public int                 maxProcing = 20;
        public int                 maxQueue = 30;
        public int                 timeOutSec = 5;

        List<Report>               procList = new List<Report>();
        Queue<Report>              waitQueue = new Queue<Report>();

        [ReadOnly]
        public int                 errStat;
        [ReadOnly]
        public int                 succStat;
        [ReadOnly]
        public int                 timeOutStat;
        [ReadOnly]
        public int                 waitTimeOutStat;
        [ReadOnly]
        public int                 discardStat;

        /// <summary>
        /// An empty url argument falls back to defaultUrl.
        /// </summary>
        public void Report(string tag, string content, string url = "")
        {
            if (procList.Count < maxProcing)
            {
                Report report = new Report();
                report.tag = tag;
                report.content = content;
                report.uniqueID = nextClientID++;
                report.startTime = Timestamp.Current;
                if (string.IsNullOrEmpty(url))
                {
                    report.url = defaultUrl;
                }
                else
                {
                    report.url = url;
                }

                procList.Add(report);
                report.task = StartCoroutine(DoReport(report));
            }
            else if (waitQueue.Count < maxQueue)
            {
                Report report = new Report();
                report.tag = tag;
                report.content = content;
                report.uniqueID = nextClientID++;
                report.startTime = Timestamp.Current;
                if (string.IsNullOrEmpty(url))
                {
                    report.url = defaultUrl;
                }
                else
                {
                    report.url = url;
                }

                waitQueue.Enqueue(report);
            }
            else
            {
                Logger.LogWarn("to much http report");
                discardStat++;
            }
        }

        public void Update()
        {
            // Iterates backwards so that RemoveAt does not skip the next entry. Example: startTime
            // 100 and timeOutSec 5 time out once Timestamp.Current exceeds 105, in
            // Timestamp.Current's units.
            for (int i = procList.Count - 1; i >= 0; i--)
            {
                if (procList[i].startTime + timeOutSec < Timestamp.Current)
                {
                    // StartCoroutine runs DoReport up to its first yield immediately, so www is
                    // already assigned here. Stopping the coroutine means it neither removes
                    // itself nor updates the stats.
                    StopCoroutine(procList[i].task);
                    procList[i].www.Dispose();
                    procList.RemoveAt(i);

                    timeOutStat++;
                }
            }

            // Queued reports older than the timeout are dropped; the rest get a new start time and
            // go into procList as they begin.
            while (waitQueue.Count > 0 && procList.Count < maxProcing)
            {
                Report report = waitQueue.Dequeue();
                if (report.startTime + timeOutSec < Timestamp.Current)
                {
                    waitTimeOutStat++;
                    continue;
                }

                report.startTime = Timestamp.Current;
                procList.Add(report);
                report.task = StartCoroutine(DoReport(report));
            }
        }
        public IEnumerator DoReport(Report report)
        {
            WWWForm form = new WWWForm();
            form.AddField("Tag", report.tag);
            form.AddField("Content", report.content);

            UnityWebRequest www = UnityWebRequest.Post(report.url, form);
            report.www = www;
            // Suspends until the request completes, whether it succeeds or fails.
            yield return www.SendWebRequest();

            // remove in procList
            for (int i = procList.Count - 1; i >= 0; i--)
            {
                if (procList[i].uniqueID == report.uniqueID)
                {
                    procList.RemoveAt(i);
                    break;
                }
            }

            using (www)
            {
                // Only exactly 200 counts as success; any other status, including other 2xx codes,
                // increments errStat.
                if (!string.IsNullOrEmpty(www.error) || www.responseCode != (long)System.Net.HttpStatusCode.OK)
                {
                    errStat++;
                }
                else
                {
                    succStat++;
                }
            }
            yield return null;
        }
    }
}
