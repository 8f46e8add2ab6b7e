namespace MELVATIA.Infrastructure.Dtos.ChangeOrders;

public class ChangeOrderDto
{
    /// <summary>
    /// 0 until the change order is saved.
    /// </summary>
    public int ChangeOrderId { get; set; }
    public int ProjectId { get; set; }
    public string ExternalChangeOrderNumber { get; set; }
}
