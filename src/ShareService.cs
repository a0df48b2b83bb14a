/// <summary>
/// Share targets in declaration order, sms being 0 and skype 4.
/// </summary>
public enum ShareService {
    sms,
    whatsapp,
    email,
	facebookMessenger,
	skype
}
