// Stand-in for Yarn Spinner for Unity: a DialogueRunner over a plain Yarn script (nodes of a
// "title:" header, "---", one dialogue line a line, "===") and a LineAdvancer bound to a key.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Yarn.Unity
{
    public class DialogueRunner : MonoBehaviour
    {
        public string yarnScript;
        public UnityEvent onDialogueComplete;

        private List<string> _lines;
        private int _lineIndex;

        public bool IsDialogueRunning => _lines != null;

        /// <summary>Shows the node's first line; each RequestNextLine shows the next.</summary>
        public void StartDialogue(string startNode)
        {
            _lines = Parse()[startNode];
            _lineIndex = -1;
            RequestNextLine();
        }

        /// <summary>After the last line the dialogue ends and onDialogueComplete fires.</summary>
        public void RequestNextLine()
        {
            if (_lines == null)
                return;
            if (++_lineIndex < _lines.Count)
            {
                Engine.Log(_lines[_lineIndex]);
                return;
            }
            _lines = null;
            onDialogueComplete?.Invoke();
        }

        private Dictionary<string, List<string>> Parse()
        {
            var nodes = new Dictionary<string, List<string>>();
            string title = null;
            List<string> body = null;
            foreach (var raw in yarnScript.Split('\n'))
            {
                var line = raw.Trim();
                if (body == null && line.StartsWith("title:"))
                    title = line.Substring("title:".Length).Trim();
                else if (body == null && line == "---")
                    body = nodes[title] = new List<string>();
                else if (line == "===")
                    body = null;
                else if (body != null && line.Length > 0)
                    body.Add(line);
            }
            return nodes;
        }
    }

    /// <summary>While enabled, advances its runner when its key goes down.</summary>
    public class LineAdvancer : MonoBehaviour
    {
        public DialogueRunner runner;
        public KeyCode continueKey;

        private void Update()
        {
            if (Input.GetKeyDown(continueKey))
                runner.RequestNextLine();
        }
    }
}
