/*
 * Collects static helpers shared across the game: localization lookup with fallback to the source
 * text, string cleanup and placeholder substitution, struct copy-and-modify helpers, an easing
 * curve, portrait sprite clipping, menu layout, scene-wide lookups, a downward ground raycast and
 * a tile-based wall test. Most methods stand alone. The LOCA and LocalizeString overloads chain
 * down to the two-argument LocalizeString, which normalizes its key with StandardizeString.
 * Several helpers read the GameController, PlayerController or CameraController singletons, so
 * those must exist when the helpers are called.
 */
using System;
using UnityEngine;
using tk2dRuntime.TileMap;

public static class Utils
{
    /// <summary>
    /// Uses the input text itself as the lookup key.
    /// </summary>
    public static string LOCA(string input, ELoca category = ELoca.UI)
        => LocalizeString(input);

    public static string LocalizeString(string input)
        => LocalizeString(input, input);

    /// <summary>
    /// Only the key is normalized; the fallback is the input as passed. A missing entry and an
    /// empty translation for the current language both return the input, so untranslated text still
    /// shows.
    /// </summary>
    public static string LocalizeString(string input, string key)
    {
        LocaDataEntry lde = GameController.Instance.WorldData.GetLocaData(StandardizeString(key));
        if (lde != null)
        {
            string result = lde.GetStringByLanguage(OptionsManager.Instance.GetLanguage());
            if (result == string.Empty)
            {
                return input;
            }
            return result;
        }
        return input;
    }

    /// <summary>
    /// Turns every carriage return into a newline, then drops all trailing newlines. Example:
    /// "Hello\r\n" becomes "Hello\n\n" and then "Hello"; an interior "\r\n" stays as two newlines.
    /// Empty input returns empty.
    /// </summary>
    public static string StandardizeString(string input)
    {
        input = input.Replace('\r', '\n');

        // Remove all trailing newlines at the end
        int trailing = 0;
        // Counts newlines backwards from the end. The length bound stops the scan when the whole
        // string is newlines, which then trims to empty.
        while (trailing < input.Length && input[input.Length - trailing - 1] == '\n')
        {
            trailing++;
        }
        if (trailing > 0)
        {
            input = input.Substring(0, input.Length - trailing);
        }
        return input;
    }

    /// <summary>
    /// Vector3 is a struct, so only the local copy changes; callers must use the returned value.
    /// </summary>
    public static Vector3 VectorChangeX(this Vector3 vec, float newX)
    {
        vec.x = newX;
        return vec;
    }
    public static Vector3 VectorChangeY(this Vector3 vec, float newY)
    {
        vec.y = newY;
        return vec;
    }
    public static Vector3 VectorChangeZ(this Vector3 vec, float newZ)
    {
        vec.z = newZ;
        return vec;
    }

    /// <summary>
    /// Color is a struct, so the caller's value is untouched; use the return value.
    /// </summary>
    public static Color ColorChangeAlpha(Color col, float alpha)
    {
        col.a = alpha;
        return col;
    }

    /// <summary>
    /// Adds the separator only when text already exists, so joining onto an empty string leaves no
    /// leading blank line.
    /// </summary>
    public static string AddNewLine(string original, string newText)
    {
        if (original != string.Empty)
        {
            original += "\n";
        }
        original += newText;
        return original;
    }

    /// <summary>
    /// Maps 0..1 progress to an eased value. Accelerated maps 0.5 to 0.25. Decelerated is a
    /// quadratic ease-out that maps 0.5 to 1 - 0.25 = 0.75. Unlisted types fall back to linear.
    /// </summary>
    public static float InterpolateMovement(float percent, EMovementType movementType)
    {
        switch (movementType)
        {
            case EMovementType.Linear:
            default:
                return percent;
            case EMovementType.Accelerated:
                return percent * percent;
            case EMovementType.Decelerated:
                return 1f - Mathf.Pow(1f - percent, 2f);
        }
    }

    /// <summary>
    /// Clips the sprite to a window 30 wide and 8 high, centred in its untrimmed bounds and shifted
    /// by portraitOffset, then expresses the window as fractions of the bounds for ClipRect.
    /// </summary>
    public static void SetPortraitRect(tk2dClippedSprite sprite, Vector2 portraitOffset, float direction)
    {
        float height = 8f;
        float width = 30f;
        Bounds untrimmedBounds = sprite.GetUntrimmedBounds();
        Rect clipRect = new Rect();
        // The cast applies before halving, so the centring uses integer division. Example: bounds
        // height 21 and offset y 2 give (int)13 / 2 = 6, plus 2 is 8, and 8 / 21 is about 0.381;
        // the height is 8/21.
        clipRect.y = (((int)(untrimmedBounds.size.y - height) / 2 + portraitOffset.y) / untrimmedBounds.size.y);
        clipRect.height = height / untrimmedBounds.size.y;

        // Sprites no wider than the window are left unclipped horizontally.
        if (untrimmedBounds.size.x > width)
        {
            clipRect.x = (((int)(untrimmedBounds.size.x - width) / 2 + portraitOffset.x) / untrimmedBounds.size.x);
            clipRect.width = width / untrimmedBounds.size.x;

        }
        else
        {
            clipRect.x = 0f;
            clipRect.width = 1f;
        }
        sprite.ClipRect = clipRect;
        // The sprite is moved opposite the offset so the clipped window stays in place, with x
        // mirrored by direction; odd bounds heights add 1 to y through size.y % 2.
        sprite.transform.localPosition = new Vector3(-portraitOffset.x * direction, -portraitOffset.y + untrimmedBounds.size.y % 2f, -0.2f);

        sprite.FlipX = direction < 0f;
    }

    public static bool IsPrefab(GameObject go)
    {
        return go.scene.name == null;
    }

    public static void AdjustSizeToMenu(MenuList menuList, tk2dSlicedSprite background, tk2dTiledSprite header)
    {
        // Pads the background by 12 horizontally and 33 vertically. The root moves down half an
        // expanded item height per unused slot: with MaxItemsPerList 8, 5 displayable items and
        // item height 20, it moves 3 * 10 = 30 below its -10 base, to -40.
        background.dimensions = menuList.CurrentSize + new Vector2(12, 33);
        menuList.RootElement.transform.localPosition = new Vector3(0f, -10f, -0.1f) + Vector3.down * Mathf.Max(menuList.MaxItemsPerList - menuList.DisplayableItemCount, 0) * Mathf.RoundToInt(menuList.MenuItemPrefab.GetComponent<MenuListItem>().ExpandedItemSize.y / 2);

        // The header spans the background width minus 6 and sits 2 above half the list height,
        // rounded.
        header.dimensions = new Vector2(background.dimensions.x - 6, header.dimensions.y);
        header.transform.localPosition = VectorChangeY(header.transform.localPosition, Mathf.RoundToInt(menuList.CurrentSize.y / 2) + 2);
    }

    /// <summary>
    /// Scans every active GameObject and returns the first source found. Within one object,
    /// MapSettings wins over GameController, which wins over ScriptedScene; across objects the
    /// order is that of FindObjectsOfType. Returns null when none exists. The scan cost grows with
    /// the object count.
    /// </summary>
    public static WorldData GetWorldData()
    {
        UnityEngine.Object[] objArray = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject));
        foreach (UnityEngine.Object obj in objArray)
        {
            GameObject go = (GameObject)obj;
            if (go.GetComponent<MapSettings>() != null)
            {
                return go.GetComponent<MapSettings>().WorldData;
            }
            if (go.GetComponent<GameController>() != null)
            {
                return go.GetComponent<GameController>().WorldData;
            }
            if (go.GetComponent<ScriptedScene>() != null)
            {
                return go.GetComponent<ScriptedScene>().WorldData;
            }
        }
        return null;
    }

    /// <summary>
    /// The same scan, restricted to MapSettings; returns null if none exists.
    /// </summary>
    public static MapSettings GetMapSettings()
    {
        UnityEngine.Object[] objArray = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject));
        foreach (UnityEngine.Object obj in objArray)
        {
            GameObject go = (GameObject)obj;
            if (go.GetComponent<MapSettings>() != null)
            {
                return go.GetComponent<MapSettings>();
            }
        }
        return null;
    }
    
    /// <summary>
    /// Casts down from the position raised by upOffset, up to distance units, against the player's
    /// collision mask. A miss returns a hit whose collider is null, so check it before use.
    /// </summary>
    public static RaycastHit2D CheckForGround(Vector3 position, float upOffset = 0f, float distance = 256f)
    {
        Vector2 origin = (Vector2)(position + Vector3.up * upOffset);
        Vector2 direction = Vector2.down;
        float maxDistance = distance;
        int mask = (int)PlayerController.Instance.Physics.CollisionMask;
        return Physics2D.Raycast(origin, direction, maxDistance, mask);
    }

    /// <summary>
    /// Unlisted stats return an empty string.
    /// </summary>
    public static string GetStatName(EStat stat)
    {
        switch (stat)
        {
            case EStat.Attack:
                return LOCA("Attack", ELoca.UI);
            case EStat.Magic:
                return LOCA("Magic", ELoca.UI);
            case EStat.Defense:
                return LOCA("Defense", ELoca.UI);
            case EStat.Health:
                return LOCA("Health", ELoca.UI);
            case EStat.Mana:
                return LOCA("Mana", ELoca.UI);
            case EStat.CritChance:
                return LOCA("Crit Chance", ELoca.UI);
            case EStat.CritDamage:
                return LOCA("Crit Damage", ELoca.UI);
            case EStat.ManaRegen:
                return LOCA("Mana Regeneration", ELoca.UI);

        }
        return string.Empty;
    }

    /// <summary>
    /// Instantiate without a parent places the object in the active scene, so the level scene is
    /// made active for the call. The previous active scene is restored afterwards.
    /// </summary>
    public static GameObject InstantiateInLevel(GameObject prefab)
    {
        UnityEngine.SceneManagement.Scene currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(GameController.Instance.CurrentSceneName));
        
        GameObject result = UnityEngine.Object.Instantiate<GameObject>(prefab);        
        UnityEngine.SceneManagement.SceneManager.SetActiveScene(currentScene);
        return result;
    }

    /// <summary>
    /// True if the position is solid in either camera map.
    /// </summary>
    public static bool IsInsideWall(Vector3 position)
    {
        return Utils.IsInsideWall(CameraController.Instance.Map, position) || Utils.IsInsideWall(CameraController.Instance.Map2, position);
    }

    /// <summary>
    /// A null map or an empty tile (-1) counts as open space; otherwise the tile is solid when its
    /// sprite definition has a Box, Custom or Mesh collider. The layer comes from the player's
    /// current minimap area.
    /// </summary>
    public static bool IsInsideWall(tk2dTileMap map, Vector3 position)
    {
        if (map == null)
        {
            return false;
        }
        int tileId = map.GetTileIdAtPosition(position, PlayerController.Instance.Minimap.CurrentEntry.MapArea.ForegroundLayer);
        if (tileId == -1)
        {
            return false;
        }
        tk2dSpriteDefinition.ColliderType ct = map.SpriteCollectionInst.spriteDefinitions[tileId].colliderType;
        return ct == tk2dSpriteDefinition.ColliderType.Box || ct == tk2dSpriteDefinition.ColliderType.Custom || ct == tk2dSpriteDefinition.ColliderType.Mesh;
    }

    /// <summary>
    /// Returns a point on the monster's untrimmed sprite bounds: the orientation vector scales the
    /// half extents, with x mirrored by Direction. Example: vector (1, 0), Direction -1 and extents
    /// (16, 8) give an offset of (-16, 0) from the monster's position.
    /// </summary>
    public static Vector3 GetOrientationPosition(Monster monster, EOrientation ori)
    {
        Bounds b = monster.Sprite.GetUntrimmedBounds();
        Vector3 extent = b.extents;
        Vector2 vec = GameDefines.OrientationToVector(ori);
        vec.x *= monster.Direction;
        return monster.transform.position + new Vector3(extent.x * vec.x, extent.y * vec.y, 0);
    }

    /// <summary>
    /// Replaces each "{i}" with the value, still wrapped in braces, and each "{i%}" with the value
    /// times 100. For example, 0.25 turns "{0%}" into "{25%}". The closing brace keeps "{1}" from
    /// matching inside "{10}".
    /// </summary>
    public static string Format(string baseString, params float[] placeholders)
    {
        for (int i = 0; i < placeholders.Length; i++)
        {
            baseString = baseString.Replace("{" + i + "}", "{" + placeholders[i] + "}");
            baseString = baseString.Replace("{" + i + "%}", "{" + placeholders[i] * 100f + "%}");
        }
        return baseString;
    }

    /// <summary>
    /// The string form of the same substitution, without the percent variant.
    /// </summary>
    public static string Format(string baseString, params string[] placeholders)
    {
        for (int i = 0; i < placeholders.Length; i++)
        {
            baseString = baseString.Replace("{" + i + "}", "{" + placeholders[i] + "}");
        }
        return baseString;
    }

    /// <summary>
    /// Narrows the label's maximum width as the quantity gains digits: below 10 it keeps the
    /// original width, 10 to 99 takes 6 off and 100 or more takes 10 off. Items whose text has no
    /// TextFontAdjuster are left alone.
    /// </summary>
    public static void AdjustInventoryText(MenuListItem menuItem, InventoryItem item)
    {
        TextFontAdjuster text = menuItem.Text.GetComponent<TextFontAdjuster>();
        if (text != null)
        {
            if (item.Quantity < 10)
            {
                text.CurrentMaxWidth = text.OriginalMaxWidth;
            }
            else if (item.Quantity < 100)
            {
                text.CurrentMaxWidth = text.OriginalMaxWidth - 6;
            }
            else
            {
                text.CurrentMaxWidth = text.OriginalMaxWidth - 10;
            }
        }
    }
}
