/*
 * Loads clan dungeon monster data after the game controller reports that the game has loaded, then
 * serves it through lookup methods. Awake only subscribes the load handler. The handler fills four
 * collections: part rectangles read from a sprite-atlas JSON resource, and part indices, part
 * references and brake lists read from named info documents. The getters index these collections
 * directly, so they throw until the handler has run. Lookups by monster number reduce the number
 * modulo the collection size first.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ClanDungeonModel : Singleton<ClanDungeonModel> {
    /// <summary>
    /// Keyed by part name, which is the frame name up to its first dot; only the first frame seen
    /// for a name is kept.
    /// </summary>
    public Dictionary<string, DungeonMonsterLayout> allMonsterPartsLayout { get; private set; }
    /// <summary>
    /// Keyed by each row's "Monster Number" cell; when numbers repeat, the first row wins.
    /// </summary>
    public Dictionary<int, DungeonMonsterParts> allMonsterParts { get; private set; }
    /// <summary>
    /// Maps a reference key to its non-empty Value1 and Value2 cells, so each list holds zero, one
    /// or two names.
    /// </summary>
    public Dictionary<string, List<string>> allMonsterRef { get; private set; }
    /// <summary>
    /// One list per brake-info row, in row order, so a list's index equals its row number.
    /// </summary>
    public List<List<string>> brakeLists { get; private set; }

    private void Awake() {
        // Parsing waits until GameController fires this delegate, so that singleton must exist by
        // the time Awake runs.
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
    }

    /// <summary>
    /// Each parse step allocates a new collection before reading, so a missing source leaves an
    /// empty collection rather than null.
    /// </summary>
    private void GameLoadedHandler() {
        ParseMonsterLayout();
        ParseSetUpInfo();
        ParseReferenceInfo();
        ParseBrakeInfo();
    }

    public string GetClanDungeonMonsterIconName(int monsterLevel) {
        // The suffix cycles through six icons, e.g. level 14 gives "ClanDungeonMonsterIcon2".
        return "ClanDungeonMonsterIcon" + monsterLevel % 6;
    }

    private void ParseMonsterLayout() {
        allMonsterPartsLayout = new Dictionary<string, DungeonMonsterLayout>();

        string path = "Documents/DungeonMonsterLayout";
        TextAsset textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
        // On a missing asset the layout dictionary stays empty, and GetLayout then throws for
        // every part.
        if (textAsset == null) {
            GHDebug.LogError("Can't load DungeonMonsterLayout.json");
            return;
        }
        Dictionary<string, object> _data = Json.Deserialize(textAsset.ToString()) as Dictionary<string, object>;
        
        foreach (KeyValuePair<string, object> _fileMap in _data) {
            // Every top-level entry except "meta" is read as a dictionary of frames.
            if (_fileMap.Key == "meta") {
                continue;
            }
            Dictionary<string, object> _frames = _fileMap.Value as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> _framePair in _frames) {
                // For example, a frame named "Head3.png" is stored under "Head3".
                string _partName = _framePair.Key.Substring(0, _framePair.Key.IndexOf('.'));
                Dictionary<string, object> _data1 = _framePair.Value as Dictionary<string, object>;
                bool _rotated = (bool)_data1["rotated"];
                Dictionary<string, object> _frame = _data1["frame"] as Dictionary<string, object>;
                Dictionary<string, object> _sourceSize = _data1["sourceSize"] as Dictionary<string, object>;
                Dictionary<string, object> _spriteSourceSize = _data1["spriteSourceSize"] as Dictionary<string, object>;
                
                // The x position is moved left by the trim offset, clamped so it never goes below
                // zero: x 100 with offset 8 gives 92, and with offset 120 it gives 0.
                int _x = System.Convert.ToInt32(_frame["x"]);
                int _xOffset = System.Convert.ToInt32(_spriteSourceSize["x"]);
                if (_xOffset > _x) { _xOffset = _x; }
                _x -= _xOffset;
                
                // Size is the untrimmed source size, so the rectangle covers the whole original
                // sprite.
                int _w = System.Convert.ToInt32(_sourceSize["w"]);
                int _h = System.Convert.ToInt32(_sourceSize["h"]);

                // Converts the top-down atlas y into a bottom-up y on a 2048-high sheet, e.g. y
                // 100 and height 200 give 2048 - 100 - 200 = 1748.
                int _newY = 0;
                if (!_rotated) {
                    _newY = 2048 - System.Convert.ToInt32(_frame["y"]) - System.Convert.ToInt32(_sourceSize["h"]);
                } else {
                    // A rotated frame uses its source width as its vertical extent, and width and
                    // height are swapped so the size matches the frame as laid out on the sheet.
                    _newY = 2048 - System.Convert.ToInt32(_frame["y"]) - System.Convert.ToInt32(_sourceSize["w"]);

                    int temp = _w;
                    _w = _h;
                    _h = temp;
                }

                // The y trim offset is clamped the same way as x, so the final y is never
                // negative.
                int _yOffset = System.Convert.ToInt32(_spriteSourceSize["y"]);
                if (_yOffset > _newY)  { _yOffset = _newY; }
                _newY -= _yOffset;

                Vector2 _pos = new Vector2(_x, _newY);
                Vector2 _size = new Vector2(_w, _h);

                DungeonMonsterLayout _monsterLayout = new DungeonMonsterLayout(_partName, _pos, _size, _rotated);

                if (!allMonsterPartsLayout.ContainsKey(_partName)) {
                    allMonsterPartsLayout.Add(_partName, _monsterLayout);
                }
            }
        }
    }

    public DungeonMonsterLayout GetLayout(string iPart) {
        // Throws KeyNotFoundException for a part name that was not in the layout JSON.
        return allMonsterPartsLayout[iPart];
    }

    private void ParseReferenceInfo() {
        allMonsterRef = new Dictionary<string, List<string>>();

        InfoDoc _infoDoc = InfoDocs.GetInfoDoc("DungeonMonsterReference");
        if (_infoDoc != null) {
            for (int _row = 0; _row < _infoDoc.GetRowCount(); _row++) {
                string _key = string.Empty;
                // Rows without a Key cell are skipped entirely.
                if (!_infoDoc.TryGetCell(_row, "Key", out _key)) {
                    continue;
                }

                List<string> _values = new List<string>();

                string _value1 = string.Empty;
                _infoDoc.TryGetCell(_row, "Value1", out _value1);
                if (_value1 != null && _value1 != string.Empty) {
                    _values.Add(_value1);
                }

                string _value2 = string.Empty;
                _infoDoc.TryGetCell(_row, "Value2", out _value2);
                if (_value2 != null && _value2 != string.Empty) {
                    _values.Add(_value2);
                }

                // If a key repeats, the first row's list is kept.
                if (!allMonsterRef.ContainsKey(_key)) {
                    allMonsterRef.Add(_key, _values);
                }
            }
        }
    }

    public List<string> GetMonsterRef(string iPartName) {
        // Throws KeyNotFoundException for an unknown key.
        return allMonsterRef[iPartName];
    }
    
    private void ParseBrakeInfo() {
        brakeLists = new List<List<string>>();
        
        InfoDoc _infoDoc = InfoDocs.GetInfoDoc("DungeonMonsterBrakeInfo");
        if (_infoDoc != null) {
            for (int _row = 0; _row < _infoDoc.GetRowCount(); _row++) {
                List<string> _values = new List<string>();
                
                // Reads the columns Value1 through Value15 and skips blank cells, so later values
                // shift down to fill the gaps.
                for (int _column = 1; _column <= 15; _column++) {
                    string _value = string.Empty;
                    _infoDoc.TryGetCell(_row, "Value" + _column, out _value);
                    if (_value != null && _value != string.Empty) {
                        _values.Add(_value);
                    }
                }
                
                // Empty lists are still added so that row positions stay aligned with list
                // indexes.
                brakeLists.Add(_values);
            }
        }
    }

    public List<string> GetBrakeList(int iMonsterNumber) {
        // Wraps the monster number over the rows, e.g. with 3 rows, monster 7 gets row 1; with no
        // rows the modulo divides by zero and throws.
        return brakeLists[iMonsterNumber % brakeLists.Count];
    }

    private void ParseSetUpInfo() {
        allMonsterParts = new Dictionary<int, DungeonMonsterParts>();

        InfoDoc _infoDoc = InfoDocs.GetInfoDoc("DungeonMonsterSetUp");
        if (_infoDoc != null) {
            for (int _row = 0; _row < _infoDoc.GetRowCount(); _row++) {
                int _numberCoded = 0;
                // A row is dropped entirely if any of its fifteen cells is missing.
                if (!_infoDoc.TryGetCell(_row, "Monster Number", out _numberCoded)) {
                    continue;
                }

                int _handArmor = 0;
                if (!_infoDoc.TryGetCell(_row, "Hand Armor", out _handArmor)) {
                    continue;
                }

                int _lowerArm = 0;
                if (!_infoDoc.TryGetCell(_row, "Lower Arm", out _lowerArm)) {
                    continue;
                }

                int _lowerArmArmor = 0;
                if (!_infoDoc.TryGetCell(_row, "Lower Arm Armor", out _lowerArmArmor)) {
                    continue;
                }

                int _upperArm = 0;
                if (!_infoDoc.TryGetCell(_row, "Upper Arm", out _upperArm)) {
                    continue;
                }

                int _upperArmArmor = 0;
                if (!_infoDoc.TryGetCell(_row, "Upper Arm Armor", out _upperArmArmor)) {
                    continue;
                }

                int _lowerBody = 0;
                if (!_infoDoc.TryGetCell(_row, "Lower Body", out _lowerBody)) {
                    continue;
                }

                int _lowerBodyArmor = 0;
                if (!_infoDoc.TryGetCell(_row, "Lower Body Armor", out _lowerBodyArmor)) {
                    continue;
                }

                int _upperBody = 0;
                if (!_infoDoc.TryGetCell(_row, "Upper Body", out _upperBody)) {
                    continue;
                }

                int _upperBodyArmor = 0;
                if (!_infoDoc.TryGetCell(_row, "Upper Body Armor", out _upperBodyArmor)) {
                    continue;
                }

                int _head = 0;
                if (!_infoDoc.TryGetCell(_row, "Head", out _head)) {
                    continue;
                }

                int _headArmor = 0;
                if (!_infoDoc.TryGetCell(_row, "Head Armor", out _headArmor)) {
                    continue;
                }

                int _upperLeg = 0;
                if (!_infoDoc.TryGetCell(_row, "Upper Legs", out _upperLeg)) {
                    continue;
                }

                int _lowerLeg = 0;
                if (!_infoDoc.TryGetCell(_row, "Lower Legs", out _lowerLeg)) {
                    continue;
                }

                int _eyes = 0;
                if (!_infoDoc.TryGetCell(_row, "Eyes", out _eyes)) {
                    continue;
                }

                // The monster number is only the dictionary key and is not passed to the parts
                // object.
                DungeonMonsterParts _monsterParts = new DungeonMonsterParts(_handArmor, _lowerArm, _lowerArmArmor, _upperArm, _upperArmArmor, 
                                                                            _lowerBody, _lowerBodyArmor, _upperBody, _upperBodyArmor, _head,
                                                                            _headArmor, _upperLeg, _lowerLeg, _eyes);

                if (!allMonsterParts.ContainsKey(_numberCoded)) {
                    allMonsterParts.Add(_numberCoded, _monsterParts);
                }
            }
        }
    }

    public DungeonMonsterParts GetMonsterParts(int iMonsterNumber) {
        // The wrapped number is used as a dictionary key, e.g. 4 entries and monster 9 look up key
        // 1, which must exist as a "Monster Number" value.
        return allMonsterParts[iMonsterNumber % allMonsterParts.Count];
    }
}
