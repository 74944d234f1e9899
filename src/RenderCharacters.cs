/*
 * Renders each configured character in turn for a screenshot: a coroutine spawns one prefab,
 * applies its materials and a fixed pose, and writes a PNG named after the character. It then
 * waits half a second and destroys the instance before moving to the next.
 */
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public sealed class RenderCharacters : MonoBehaviour
{
    [SerializeField] private CharacterScriptable[] Characters;
    /// <summary>
    /// Read in step with Characters by index, so it needs at least as many entries as Characters.
    /// </summary>
    [SerializeField] private string[] Poses;

    private void Start()
    {
        StartCoroutine(Render());
    }

    private IEnumerator Render()
    {
        Shader.SetGlobalVector(UphillRushHash.SHADER_UNIVERSALFLAME, Vector3.up * 0.5f);
        
        for (int i = 0; i < Characters.Length; i++)
        {
            GameObject newCharacter = Instantiate(Characters[i].Prefab);
            newCharacter.GetComponent<Character>().Skin.sharedMaterials = Characters[i].Materials;
            newCharacter.GetComponent<Animator>().SetLayerWeight(1, 0);
            newCharacter.GetComponent<Animator>().Play(Poses[i]);
            MakeSnapShot(Characters[i].Name);
            yield return CoroutineUtil.WaitForSeconds(.5f);
            Destroy(newCharacter);
        }
    }

    private void MakeSnapShot(string name)
    {
        // Characters that share a name write to the same file, so the later capture overwrites the
        // earlier one.
        string screenshotPath = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(screenshotPath, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", screenshotPath);
    }
}
