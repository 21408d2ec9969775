/*
 * Three cipher choices, numbered 0 to 2, with TripleDes as the zero default.
 */
namespace ZendaZa {
    public enum CryptoType {
        TripleDes = 0,
        Arc4 = 1,
        Aes = 2,
    }
}
