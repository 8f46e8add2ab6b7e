namespace MELVATIA.Infrastructure.Dtos;

public class FeedbackDto
{
}
