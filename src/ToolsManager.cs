/*
 * Sets the editor state, and sets the block type only for block state, since other states do not
 * use it.
 */
using UnityEngine;

public class ToolsManager : MonoBehaviour
{
    public void SetTool(LevelEditor.State state, BlockType blockType)
    {
        LevelEditor.instance.SetState(state);
        if (state == LevelEditor.State.block)
        {
            LevelEditor.instance.SetBlockType(blockType);
        }
    }
}
