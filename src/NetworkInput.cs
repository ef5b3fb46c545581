using UnityEngine;

/// <summary>
/// Pointer placed where a ray from the camera meets a horizontal plane through ImageTarget, lifted
/// by its own scale.
/// </summary>
public class NetworkInput : MonoBehaviour
{
    public Vector3 syncPos;
    public Quaternion syncRot;
    public bool isTracking;
    public Ray ray;
    public RaycastHit hit;

    private Plane yZeroPlane;

    private float rayDistanceToHit;
    public Vector3 pointToLookAt;

    [SerializeField]
    private string zone = "undefined";

    private float threshold = 20f;

    /// <summary>
    /// Вызывается на старте сцены
    /// </summary>
    void Start()
    {
        //Определяем параметры точки входа в зону для игрока
        DefineZeroPlane();

        //Определеяем позицию на которую игрок старбудет указателем
        pointToLookAt = transform.position;
    }

    /// <summary>
    /// Задаем точку входа в зону для игрока
    /// </summary>
    void DefineZeroPlane()
    {
        GameObject imageTarget = GameObject.Find("ImageTarget");
        Transform imageTargetPos = imageTarget.transform;
 
        // The normal is world up, so the plane stays horizontal at the target's height even when
        // the target tilts.
        yZeroPlane = new Plane(Vector3.up, imageTarget.transform.position);

        DebugPlane(Vector3.up, imageTarget.transform.position);

        //Делаем метку родительским объектом
        gameObject.transform.parent = imageTargetPos;
    }

    void testingPlane()
    {
        GameObject imageTarget = GameObject.Find("ImageTarget");
        Transform imageTargetPos = imageTarget.transform;

        DebugPlane(Vector3.up, imageTargetPos.position);
    }

    /// <summary>
    /// Вызывается каждый кадр
    /// </summary>
    void Update()
    {
        //Считаем расстояние от камеры до точки входа
        Vector3? point = PlaneRaycast();

        //Если расятоние определено
        if (point.HasValue)
        {
            //... говорим что точка на вход на которую мы хотим перенести игрока - расчитанное нами последнее расстояние
            pointToLookAt = point.Value;
        }

        //Направление взгляда
        Vector3 direction = (pointToLookAt - transform.position);

        //задаем направление указателя
        if (direction != Vector3.zero)
        {
            // Turns toward the new point before moving there. Direction is zero when the point did
            // not change, and LookRotation is skipped then. The factor 3·deltaTime eases the turn:
            // at 60 fps it closes 5% of the angle per frame.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), 3f * Time.deltaTime);
        }

        //Перемещаем игроков
        transform.position = pointToLookAt;
    }

    /// <summary>
    /// показывает плоскость
    /// </summary>
    /// <param name="normal"></param>
    /// <param name="position"></param>
    private void DebugPlane(Vector3 normal, Vector3 position)
    {
        Vector3 u;

        if (normal.normalized != Vector3.forward)
            u = Vector3.Cross(normal, Vector3.forward).normalized * normal.magnitude;
        else
            u = Vector3.Cross(normal, Vector3.up).normalized * normal.magnitude;

        Vector3 corner0 = position + u;
        Vector3 corner2 = position - u;

        Quaternion q = Quaternion.AngleAxis(90, normal);
        u = q * u;

        Vector3 corner1 = position + u;
        Vector3 corner3 = position - u;
    }

    /// <summary>
    ///Определяет реальный размер масштаба с учетом локальной записи
    /// </summary>
    /// <returns></returns>
    private float getActualScale()
    {
        GameObject imageTarget = GameObject.Find("ImageTarget");                // ищем объект с меткой
        Transform imageTargetPos = imageTarget.transform;                       // трансформ метки

        // Detaching keeps the world transform, so localScale briefly equals world scale.
        // Reattaching at once restores the hierarchy.
        Transform parent = transform.parent;
        transform.parent = null;
        float actualScale = transform.localScale.x;
        transform.parent = parent;

        return actualScale;
    }

    /// <summary>
    /// Вычисление расстояния от камеры до точки входа
    /// </summary>
    /// <returns></returns>
    private Vector3? PlaneRaycast()
    {
        // The ray goes through the horizontal centre, 60% up from the bottom of the screen; at
        // 1920x1080 that is (960, 648). The result is null when the ray is parallel to the plane
        // or points away from it.
        Vector3? point = null;

        //Лучок
        ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.6f, 0));

        //если пересекаем месть входа
        if (yZeroPlane.Raycast(ray, out rayDistanceToHit))
        {
            //... получаем и точку
            Vector3 result = ray.GetPoint(rayDistanceToHit);
            // Lifts the hit point by the pointer's world x-scale.
            result.y += getActualScale();
            point = result;
        }

        return point;
    }

    /// <summary>
    /// Попадание в объект
    /// </summary>
    /// <param name="hit"></param>
    void HandleObjectHit(RaycastHit hit)
    {
    }

    /// <summary>
    /// Устанавливаем зону для игрока
    /// </summary>
    /// <param name="z"></param>
    public void SetZone(SlotFilling.Zone z)
    {
        // Stored as the enum member's name.
        zone = z.ToString();
    }

    /// <summary>
    /// Возвращает текущую зону для игрока
    /// </summary>
    public string GetZone()
    {
        return zone;
    }

    /// <summary>
    /// Вызывается каждый физ кадр
    /// </summary>
    void FixedUpdate()
    {
        // Rebuilt every physics step so the plane follows the tracked target as it moves.
        DefineZeroPlane();
    }
}
