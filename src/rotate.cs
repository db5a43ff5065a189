/// <summary>
/// Spins its object slowly about the vertical axis every frame.
/// </summary>
[System.Serializable]
public class rotate : UnityEngine.MonoBehaviour {
    public  virtual void Update()
    {
        transform.Rotate(0, 0.04f, 0);
    }
    
    public  virtual void Main()
    {
    }
}
