/* Example for the emulated ATmega328: blinks an LED on PB5, writes "Hello" to an HD44780 LCD
 * in 4-bit mode and prints one line on the USART.
 * LCD wiring: PD4 -> E, PD5 -> RS, PB0..PB3 -> DATA0..DATA3 (DATA0 is the most significant bit
 * of each nibble). Build: avr-gcc -mmcu=atmega328p -Os -o blink.elf blink.c &&
 * avr-objcopy -O ihex blink.elf blink.hex */
#define F_CPU 1000000UL
#include <avr/io.h>
#include <util/delay.h>

static void lcd_nibble(unsigned char rs, unsigned char nibble)
{
	unsigned char reversed = ((nibble & 1) << 3) | ((nibble & 2) << 1) | ((nibble & 4) >> 1) | ((nibble & 8) >> 3);
	PORTB = (PORTB & 0xF0) | reversed;
	if (rs) PORTD |= 1 << PD5; else PORTD &= ~(1 << PD5);
	PORTD |= 1 << PD4;
	PORTD &= ~(1 << PD4);
}

static void lcd_byte(unsigned char rs, unsigned char value)
{
	lcd_nibble(rs, value >> 4);
	lcd_nibble(rs, value & 0x0F);
}

static void usart_print(const char *text)
{
	UBRR0L = 12;
	UCSR0B = 1 << TXEN0;
	while (*text)
	{
		while (!(UCSR0A & (1 << UDRE0)))
			;
		UDR0 = *text++;
	}
}

int main(void)
{
	const char *text = "Hello";
	DDRB = 0x2F;
	DDRD = (1 << PD4) | (1 << PD5);
	lcd_nibble(0, 0x3);
	lcd_nibble(0, 0x3);
	lcd_nibble(0, 0x3);
	lcd_nibble(0, 0x2);
	lcd_byte(0, 0x28);
	lcd_byte(0, 0x0C);
	lcd_byte(0, 0x06);
	lcd_byte(0, 0x01);
	while (*text)
		lcd_byte(1, *text++);
	usart_print("Hello from the ATmega\r\n");
	for (;;)
	{
		PORTB ^= 1 << PB5;
		_delay_ms(100);
	}
}
