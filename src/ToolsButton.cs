/*
 * Inspector-configured button that passes its editor state and block type to the tools manager on
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolsButton : MonoBehaviour
{
    public ToolsManager toolsManager;
    public LevelEditor.State toolType;
    
    public BlockType blockType;

    public void Click()
    {
        toolsManager.SetTool(toolType, blockType);
    }
}
