/*
 * A feedback idea. Required makes form validation reject an empty description.
 */
using System.ComponentModel.DataAnnotations;

namespace MELVATIA.Infrastructure.Dtos;

public class FeedbackDto
{
    [Required]
    [Display(Name = "Your Idea")]
    public string Description { get; set; }
}
